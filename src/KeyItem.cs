/*
 * A harvestable resource point that starts with 1 to 9 units (Next(1, 10)) and grows 0.1 in size
 * per unit. It loses one unit per mining message and can be topped up by healing messages. Once
 * empty, it takes itself out of the global resource list, which enemy bases and their harvest
 * targeting read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class KeyItem : CEntity
    {
        private int m_ResourceCount;

        public int GetResourceCount()
        {
            return m_ResourceCount;
        }

        /// <summary>
        /// A count of zero or below counts as depleted.
        /// </summary>
        public bool IsDepleated()
        {
            if (m_ResourceCount > 0)
            {
                return false;
            }
            return true;
        }

        public KeyItem(int iUID, EntityTemplate tTemplate, string sName,
            Vector2 vPos, float fDepth, Vector2 vTileNumber) :
            base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber)
        {
            m_ResourceCount = Globe.gRandy.Next(1, 10);
            m_Size = m_Size + m_ResourceCount * 0.1f;
        }

        public override bool Update(GameTime gameTime)
        {
            if (m_ResourceCount <= 0)
            {
                // Leaving the global list before the entity goes away stops bases from choosing it
                // again.
                LevelHolderAndLoader.gResourceUIDs.Remove(GetUID());
                return false;
            }

            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                if (m_Msg.eType == EMessageType.Msg_Mined)
                {
                    // Each mining message removes exactly one unit, whatever its fData holds.
                    if (m_ResourceCount > 0)
                    {
                        m_ResourceCount--;
                        m_Size -= 0.1f;
                    }
                }

                if (m_Msg.eType == EMessageType.Msg_Heald)
                {
                    if (m_ResourceCount > 0)
                    {
                        // Only points holding 1 to 9 units accept healing, and the amount is not
                        // clamped: 9 plus a heal of 5 gives 14. The amount is cut to a whole
                        // number by the int cast.
                        if (m_ResourceCount < 10)
                        {
                            m_ResourceCount += (int)m_Msg.fData;
                            m_Size += m_Msg.fData * 0.1f;
                        }
                    }
                }

            }

            return base.Update(gameTime);
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
            // The remaining count is drawn in red over the sprite.
            theSpriteBatch.DrawString(Globe.gFont, m_ResourceCount.ToString(), m_Position,
                                                   Color.Red, 0.0f, new Vector2(0, 0), Globe.gTextSizeSmall,
                                                   SpriteEffects.None, 0.1f);

        }
    }
}
