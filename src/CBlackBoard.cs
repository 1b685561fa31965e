/*
 * Keeps two shared AI tables: a pair of floats per entity id, ranked by Y minus X, and a running
 * hit total per zombie type. Resource adds overwrite an id's pair, while hit adds sum. Both add
 * methods drop resource entries whose entity Globe.gEntMan no longer returns. GetBestResource and
 * GetMostHits read the best entries back, and ClearBlackBoards empties both tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace norviNix
{
    public class CBlackBoard
    {
        private Dictionary<int, Vector2> m_ResourceBlackBoard;
        private Dictionary<eZombieTypes, int> m_ZombieHitBlackBoard;
        public void ClearBlackBoards()
        {
            m_ResourceBlackBoard.Clear();
            m_ZombieHitBlackBoard.Clear();

        }
        public CBlackBoard()
        {
            m_ResourceBlackBoard = new Dictionary<int, Vector2>();
            m_ZombieHitBlackBoard = new Dictionary<eZombieTypes, int>();
        }

        public void AddToResourceBlackBoard(int eKey, Vector2 vData)
        {
            if (!m_ResourceBlackBoard.ContainsKey(eKey))
            {
                m_ResourceBlackBoard.Add(eKey, vData);
            }
            else
            {
                m_ResourceBlackBoard[eKey] = vData;
            }
            // Drops entries whose entity no longer exists in Globe.gEntMan, so GetBestResource
            // never returns a dead id. Runs on every add, from the last entry back, so a removal
            // shifts no entry that is still to be checked.
            for(int i=m_ResourceBlackBoard.Count()-1; i>=0; i--)
            {
                if (Globe.gEntMan.GetEnt(m_ResourceBlackBoard.ElementAt(i).Key) == null )
                {
                     m_ResourceBlackBoard.Remove(m_ResourceBlackBoard.ElementAt(i).Key);
                }
            }
        }

        public void RemoveFromResourceBlackBoard(int eKey)
        {
            m_ResourceBlackBoard.Remove(eKey);
        }

        public void AddToZombieHitBlackBoard(eZombieTypes eKey, int iData)
        {
            if (!m_ZombieHitBlackBoard.ContainsKey(eKey))
            {
                m_ZombieHitBlackBoard.Add(eKey, iData);
            }
            else
            {
                // Totals accumulate, so adding 3 and then 2 for one type stores 5.
                m_ZombieHitBlackBoard[eKey] = m_ZombieHitBlackBoard[eKey] + iData;
            }
            // Prunes only the resource table, in the same way as AddToResourceBlackBoard; hit
            // totals are left as they are.
            for (int i = m_ResourceBlackBoard.Count() - 1; i >= 0; i--)
            {
                if (Globe.gEntMan.GetEnt(m_ResourceBlackBoard.ElementAt(i).Key) == null)
                {
                    m_ResourceBlackBoard.Remove(m_ResourceBlackBoard.ElementAt(i).Key);
                }
            }
        }

        public void RemoveFromZombieHitBlackBoard(eZombieTypes eKey)
        {
            m_ZombieHitBlackBoard.Remove(eKey);
        }

        /// <summary>
        /// Returns the id with the smallest Y - X, scanning in dictionary enumeration order so the
        /// first of equal scores wins. A score must be below 9000 to count, so an empty table or no
        /// such score gives 0. Example: {4:(2,5), 7:(6,1)} scores 3 and -5, so the result is 7.
        /// </summary>
        public int GetBestResource()
        {
            int id = 0;
            float val = 9000;
            for (int i = 0; i < m_ResourceBlackBoard.Count; i++)
            {
                Vector2 a = m_ResourceBlackBoard.ElementAt(i).Value;
                float v = a.Y - a.X;
                if (v < val)
                {
                    val = v;
                    id = m_ResourceBlackBoard.ElementAt(i).Key;
                }
            }
            return id;
        }

        /// <summary>
        /// Returns the type with the highest total above zero, and a tie keeps the first one seen.
        /// An empty table, or totals that are all zero or less, gives eZombieTypes.Basic.
        /// </summary>
        public eZombieTypes GetMostHits()
        {
            eZombieTypes id = eZombieTypes.Basic;
            int val = 0;
            for (int i = 0; i < m_ZombieHitBlackBoard.Count; i++)
            {
                if (val < m_ZombieHitBlackBoard.ElementAt(i).Value)
                {
                    val = m_ZombieHitBlackBoard.ElementAt(i).Value;
                    id = m_ZombieHitBlackBoard.ElementAt(i).Key;
                }
            }
            return id;
        }
    }
}
