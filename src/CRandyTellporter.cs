/*
 * A teleport node that sends the interacting player to another portal, picked at random from the
 * entity manager's list. Both the departure and arrival portals then go into a one-second
 * cooldown. Portals coordinate only through Msg_Deactivate messages, which clear Active. Each
 * portal reactivates itself in its own Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using norviNix;
using System.Xml.Serialization.Configuration;

namespace norviNix
{
    class CRandyTellporter : CNode
    {
        private TimeSpan m_CoolDownTimer = TimeSpan.Zero;

        public CRandyTellporter(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, CNode tNode)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, tNode)
        {
            // Starts with no texture set.
            m_Texture = null;
        }

        public CRandyTellporter() { }

        public override bool Update(GameTime gameTime)
        {
            if (Active == false)
            {
                m_CoolDownTimer += gameTime.ElapsedGameTime;
                // Active returns once the portal has been inactive for more than one second of
                // game time.
                if (m_CoolDownTimer > TimeSpan.FromSeconds(1))
                {
                    Active = true;
                    m_CoolDownTimer = TimeSpan.Zero;
                }
            }
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                if (m_Msg.eType == EMessageType.Msg_Interact)
                {
                    // A lone portal has nowhere to send the player.
                    if (Active == true && Globe.gEntMan.GetRandyPortals().Count > 1)
                    {
                        int iRandomIndex = 0;
                        // Retries until it picks a portal other than this one, which the check
                        // above makes sure there is.
                        do
                        {
                            // With three portals and this one at index 1, Next(0, 3) yields 0 to
                            // 2, and a draw of 1 runs the loop again.
                            iRandomIndex = Globe.gRandy.Next(0, Globe.gEntMan.GetRandyPortals().Count);
                        } while (Globe.gEntMan.GetRandyPortals()[iRandomIndex].GetUID() == GetUID());

                        m_Msg.eType = EMessageType.Msg_Tellport;
                        m_Msg.vData = Globe.gEntMan.GetRandyPortals()[iRandomIndex].GetPosition();
                        Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);

                        // Deactivating the destination stops the player, who arrives on it, from
                        // being sent on again at once.
                        m_Msg.eType = EMessageType.Msg_Deactivate;
                        Messanger.kMessanger.SendMessage(Globe.gEntMan.GetRandyPortals()[iRandomIndex].GetUID(), m_Msg);
                        Active = false;
                    }
                }

                // m_Msg was rewritten to Msg_Deactivate above, so a handled interact also passes
                // this check; Active is already false by then.
                if (m_Msg.eType == EMessageType.Msg_Deactivate)
                {
                    Active = false;
                }
            }
            return true;
        }
    }
}
