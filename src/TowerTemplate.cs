/*
 * Holds a tower type's per-level stats as parallel arrays indexed by level, plus flags for whether
 * its shots burn or freeze. CTowerBase reads every array at its current level, and at level+1 for
 * the upgrade preview, so each array needs entries for levels 0 through 4. A shorter array throws
 * IndexOutOfRangeException. The constructor keeps the caller's arrays without copying them, so any
 * later change to those arrays also changes the template.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class TowerTemplate:EntityTemplate
    {
        //Time between shots, per level
        TimeSpan[] m_FireRate;
        float[] m_Damage;
        float[] m_ElementalDamage;
        //Set building cost
        float[] m_BuildCost;
        //How close a zombie has to be for the tower to fire at it
        float[] m_Range;
        //How long the elemental effect lasts
        System.TimeSpan[] m_ElementTime;
        //Bullets burn
        bool m_Burns;
        //Bullets freeze on impact.
        bool m_Freezes;

        public TimeSpan GetRateOfFire(int iLevel)
        {
            return m_FireRate[iLevel];
        }

        public float GetDamage(int iLevel)
        {
            return m_Damage[iLevel];
        }
        public float GetElementalDamage(int iLevel)
        {
            return m_ElementalDamage[iLevel];
        }

        public float GetBuildCost(int iLevel)
        {
            return m_BuildCost[iLevel];
        }

        /// <summary>
        /// Virtual, so a derived template can work out range another way; CTowerBase uses it both
        /// as the firing distance and to scale the range sprite.
        /// </summary>
        public virtual float GetRange(int iLevel)
        {
            return m_Range[iLevel];
        }

        public TimeSpan GetElementTime(int iLevel)
        {
            return m_ElementTime[iLevel];
        }

        public bool GetBurns()
        {
            return m_Burns;
        }

        public bool GetFreezes()
        {
            return m_Freezes;
        }


        public TowerTemplate(string sType, string sName, string sTexture, float fSize,
            TimeSpan[] tFireRate, float[] faDamage, float[] fElementalDamage, float[] faBuildCost, float[] faRange, TimeSpan[] iElementTime, bool bBurns, bool bFreezes)
            :
            base(sType, sName, sTexture, fSize)
        {

            m_Range = faRange;
            m_ElementTime = iElementTime;
            m_ElementalDamage = fElementalDamage;
            m_Damage = faDamage;
            m_BuildCost = faBuildCost;
            m_FireRate = tFireRate;
            m_Burns = bBurns;
            m_Freezes = bFreezes;

        }
    }
}
