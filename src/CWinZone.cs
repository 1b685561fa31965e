/*
 * Map node that, on an interact message, moves to the next map, adds score, saves and loads that
 * level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    public class CWinZone : CNode
    {
        public CWinZone(int iUID, EntityTemplate template, string sName, Vector2 vStartingPos, float fDepth, CNode node)
            : base(iUID, template, sName, vStartingPos, fDepth, node)
        {
        }
        public override bool Update(GameTime gameTime)
        {
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                switch (m_Msg.eType)
                {

                    case EMessageType.Msg_Interact:
                        Globe.gCurrentMap++;

                        // The bonus grows with the map number: reaching map 3 adds 30.
                        Globe.gSaveData.HighScore += Globe.gCurrentMap * 10;
                        Globe.DoSave();

                        // Level names are "Map_" plus the number, so map 3 loads Map_3.
                        Game1.LoadLevel("Map_" + Globe.gCurrentMap);
                        break;
                }
            }
            return true;
        }
    }
}
