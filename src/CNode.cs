/*
 * A grid node entity that carries a walkable flag, an occupied flag, an influence value and a
 * duplicate-free list of UIDs. Each Update copies the influence for the node's position from the
 * shared LevelHolderAndLoader.gInfluenceMap, then runs the base entity update. Draw does nothing,
 * so nodes are never drawn.
 */
using Microsoft.Xna.Framework.Graphics;  // needed for Spritebatch
using Microsoft.Xna.Framework;  // needed for gametime
using System.Xml.Serialization; // for serilizatio

using System.Collections.Generic;



namespace norviNix
{
    public class CNode : CEntity
    {
        private float m_Influence = 0;
        private bool m_Ocupied = false;
        /// <summary>
        /// AddInfluencingUID checks membership before adding, so this list holds no duplicates;
        /// entries stay in insertion order.
        /// </summary>
        List<int> m_InfluencingUIDs; 
        private bool m_WalkAble;
        
       
        public CNode(int iUID, EntityTemplate tTemplate, string sName, Vector2  vStartingPos, float fDepth, Vector2 vTileNumber,bool bWalkable) :
            base(iUID, tTemplate, sName, vStartingPos, fDepth,vTileNumber)
        {
            SetWalkAble(bWalkable);
            m_InfluencingUIDs = new List<int>();
        }


        public override bool Update(GameTime gameTime)
        {
            // Overwrites any value given through SetInfluence, so a value set that way lasts only
            // until the next Update.
            m_Influence = LevelHolderAndLoader.gInfluenceMap.GetInfluence(m_Position.X, m_Position.Y);
            return base.Update(gameTime);
        }

        public bool GetInInfluenceUIDs(int iUID) // searches the the current uids in
        {
            foreach (int iRef in m_InfluencingUIDs)
            {
                if (iRef == iUID)
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveUID(int iUID)
        {
            // Removes one matching entry; a UID that is not in the list leaves it unchanged.
            m_InfluencingUIDs.Remove(iUID);
        }

        public void AddInfluencingUID(int iUID)
        {
            if (!GetInInfluenceUIDs(iUID))
            {
                m_InfluencingUIDs.Add(iUID);
            }
        }

  


        public override void Draw(SpriteBatch theSpriteBatch)
        {
         
        }

        public float GetInfluence()
        {
            return m_Influence;
        }

        public void SetInfluence(float fInfluence)
        {
            m_Influence = fInfluence;
        }

        public bool GetOcupied()
        {
            return m_Ocupied;
        }

        public void SetOcupied(bool bOcupied)
        {
            m_Ocupied = bOcupied;
        }

        public bool GetWalkAble()
        {
            return m_WalkAble;
        }

        public void SetWalkAble(bool bWalkable)
        {
            m_WalkAble = bWalkable;
        }
    }
}
