/*
 * Income building: a tower subtype that, while some enemy base has units out, sends its owner a
 * cash message on each rate-of-fire interval. The amount and the interval come from the template's
 * damage and rate-of-fire values at the current level, and GetDetails formats them for display.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    class CFactory:CTowerBase
    {
        private List<int> m_EnemyUnitUIDS = null;
        public CFactory(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos, float fDepth,
    Vector2 vTileNumber, Color cRenderColour,  int iOwner)
            : base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner)
        {
        }
        //======================Override functions=====================
        public override string GetDetails()
        {
            string TowerInfo="";

            // Below level 4 the text shows next-level output and upgrade cost. Selling returns
            // half the current level's build cost, so a cost of 120 sells for 60.
            if (m_Level < 4)
                TowerInfo = TowerInfo + GetName() + "lv: " + m_Level + "\nGenerates: " + m_Template.GetDamage(m_Level + 1) + " / " + m_Template.GetRateOfFire(m_Level + 1).TotalSeconds + "\nUpgrade Cost " + m_Template.GetBuildCost(m_Level + 1)+"\nSell for: " + m_Template.GetBuildCost(m_Level)*0.5f+ "\nGenerates money";
            else
                TowerInfo = TowerInfo + GetName() + "MAX\nGenerates: " + m_Template.GetDamage(m_Level) + " / " + m_Template.GetRateOfFire(m_Level).TotalSeconds + "\nGenerates money\nSell for: " + m_Template.GetBuildCost(m_Level)*0.5f;
            return TowerInfo;
        }

        public override void Upgrade()
        {
            base.Upgrade();
        }

        public override bool Update(GameTime gameTime)
        {
            Upgrade();

            foreach (int i in LevelHolderAndLoader.gBaseUIDs)
            {
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(i);
                // The first base with units out is kept.
                m_EnemyBase.GetUnitUIDs(ref m_EnemyUnitUIDS);
                if (m_EnemyUnitUIDS.Count > 0)
                {
                    break;
                }
            }
            // The timer runs only while units are out and is reset to zero on payout, so leftover
            // time is dropped. With a 2 s interval and 0.75 s frames, payouts fall at 2.25 s, 4.5
            // s and so on.
            if (m_EnemyUnitUIDS.Count>0)
            {
                m_FireTick = m_FireTick + gameTime.ElapsedGameTime;
                if (m_FireTick >= m_Template.GetRateOfFire(m_Level))
                {
                    m_Msg.eType = EMessageType.Msg_Cash;
                    m_Msg.fData = m_Template.GetDamage(m_Level);
                    Messanger.kMessanger.SendMessage(m_OwnerUID, m_Msg);
                    m_FireTick = TimeSpan.Zero;
                }
            }
            
            // Always true, so the manager never removes a factory because of its update result.
            return true;
        }
    }
}
