/*
 * A healer node that posts a priced heal offer to the chat when the player interacts. On a yes
 * answer it restores the critter to full health and tells the player to lose points. The offer and
 * the reply are linked through the global waiting and response flags. These are checked in each
 * Update before new messages are read, so an offer made in one frame is answered in the next frame
 * at the earliest.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class CCritterHeal : CNode
    {
        /// <summary>
        /// Shared by all healers and also built into the chat text, which reads "Costs 50 pts."
        /// </summary>
        static int m_HealthCost = 50;
        string m_Chat;
        TimeSpan m_CoolDownTimer = TimeSpan.Zero;
        bool m_ReadyToChat = true;
        bool m_ReadyToHeal = false;

        public CCritterHeal(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos, float fDepth, Vector2 vTileNumber, CNode tNode)
            : base(iUID, tTemplate, sName, vPos, fDepth, tNode)
        {
            if(m_Chat == null)
            {
                m_Chat = "Heal critter\nCosts " + m_HealthCost + " pts.";
            }
        }

        public CCritterHeal() { }

        public override bool Update(GameTime gameTime)
        {
            // Any interaction clears m_ReadyToChat, so the offer can be shown again only after
            // more than 50 seconds of game time.
            if(m_ReadyToChat == false)
            {
                m_CoolDownTimer += gameTime.ElapsedGameTime;
                if(m_CoolDownTimer > TimeSpan.FromSeconds(50))
                {
                    m_ReadyToChat = true;
                    m_CoolDownTimer = TimeSpan.Zero;
                }
            }

            if(Globe.gWaiting == true && Globe.gResponce == 1 && m_ReadyToHeal)
            {
                Globe.gSaveData.Critter.CurrentHealth = Globe.gSaveData.Critter.GetMaxHealth();
                // m_Msg is reused as the outgoing message, and fData carries the point cost.
                m_Msg.eType = EMessageType.Msg_DecrScore;
                m_Msg.fData = m_HealthCost;
                Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
                m_ReadyToChat = false;
                m_ReadyToHeal = false;
            }
            // A no (-1) ends this healer's offer, so a later yes to another prompt is not taken
            // for it.
            else if(Globe.gWaiting == true && Globe.gResponce == -1 && m_ReadyToHeal)
            {
                m_ReadyToHeal = false;
            }

            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                switch (m_Msg.eType)
                {
                    case EMessageType.Msg_Interact:
                    {
                        if(m_ReadyToChat == true)
                        {
                            // Setting m_ReadyToHeal arms the yes branch above for a later frame.
                            m_Msg.sData = m_Chat;
                            Globe.gWaiting = true;
                            m_ReadyToChat = false;
                            m_ReadyToHeal = true;
                            Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                        }
                    }
                    break;
                }
            }
            return true;
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }
    }
}
