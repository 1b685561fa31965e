/*
 * Map node that sticks the player. On an interact message, if the node is active and the player is
 * closer than 5 units, it forwards the message to the player as Msg_Stuck and goes inactive. It
 * becomes active again after half a second.
 */
using System;
using Microsoft.Xna.Framework;

namespace norviNix
{
    class CGlue : CNode
     {
        /// <summary>
        /// Counts time spent inactive; it is reset to zero when the node becomes active again.
        /// </summary>
        private TimeSpan m_CoolDownTimer = TimeSpan.Zero;

        public CGlue(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, CNode tNode)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, tNode)
            {
                m_Texture = null;
               
            }
        public CGlue()
        {
           
        }
         public override bool Update(GameTime gameTime)
        {
            if (!Active)
            {
                m_CoolDownTimer += gameTime.ElapsedGameTime;
                if (m_CoolDownTimer > TimeSpan.FromSeconds(.5))
                {
                    Active = true;
                    m_CoolDownTimer = TimeSpan.Zero;
                }
            }
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                switch (m_Msg.eType)
                {
                    case EMessageType.Msg_Interact:
                       
                        // Returning right after the trigger leaves any further queued messages for
                        // the next frame, when the node is already inactive.
                        if (Active)
                        {
                                if (Globe.Distance(Globe.gPlayer.GetPosition(), GetPosition()) < 5f)
                                {
                                    m_Msg.eType = EMessageType.Msg_Stuck;
                                    Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
                                    Active = false;
                                    return true;
                                }                         
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }
    }
}
