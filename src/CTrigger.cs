/*
 * Map node that, on its first interact message, forwards that message to the main game and then
 * stops reading its inbox.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    public class CTrigger : CNode
    {
        bool m_Active = true;
        public CTrigger(int iUID, EntityTemplate template, string sName, Vector2 vStartingPos, float fDepth, CNode node)
            : base(iUID, template, sName, vStartingPos, fDepth, node)
        {
            

        }
        public override bool Update(GameTime gameTime)
        {

            if (m_Active)
            {
                while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
                {
                    switch (m_Msg.eType)
                    {
                        case EMessageType.Msg_Interact:
                            m_Msg.eType = EMessageType.Msg_Interact;
                            Messanger.kMessanger.SendMessage(Globe.gMainGameUID, m_Msg);

                            // Cleared after the first forward, so the trigger fires only once and
                            // later Update calls fetch nothing.
                            m_Active = false;
                            break;
                    }
                }
            }
            return true;
        }
    }
}
