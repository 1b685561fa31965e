/*
 * A single-use mine. On any Update where a zombie from any enemy base is within half a grid cell,
 * it sends that zombie one effect, marks its grid node unoccupied and returns false so it is
 * removed. Burn takes precedence over freeze, and a plain hit is sent only when the template has
 * neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    class CMine : CTowerBase
    {
        CZombie m_TargetZombie;

        public CMine(int iUID, 
            EntityTemplate tTemplate, 
            string sName, 
            Vector2 vPos, 
            float fDepth, 
            Vector2 vTileNumber,
            Color cRenderColour,
            int iOwner) : base (iUID, tTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner)
        {
            
        }

        public override string GetDetails()
        {
            string sReturn = "";

            // The level is shown as a literal 0, while the burn time below is read at m_Level.
            sReturn = sReturn + GetName() + "lv: " + 0 + "\nDamage:" + m_Template.GetDamage(0) + "\nBoom!";

            if (m_Template.GetBurns())
            {
                sReturn = sReturn + "\nBURNS! For: " + m_Template.GetElementTime(m_Level).TotalSeconds;
            }
            return sReturn;
        }

        public override bool Update(GameTime gameTime)
        {
            foreach(int key in LevelHolderAndLoader.gBaseUIDs)
            {
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(key);

                List<int> fUnitUIDs = null;
                m_EnemyBase.GetUnitUIDs(ref fUnitUIDs);

                // Copy of the base's unit list, so changes to it during the scan do not affect
                // this loop.
                int[] uids = fUnitUIDs.ToArray();

                // The node under the mine is found through the position hash so it can be freed
                // when the mine goes off.
                int iGridPos = LevelHolderAndLoader.gMapNodesUID[Globe.Hash(m_Position)];
                CNode tNode = (CNode)Globe.gEntMan.GetEnt(iGridPos);

                for (int i = 0; i < uids.Count(); ++i)
                {
                    m_TargetZombie = (CZombie)Globe.gEntMan.GetEnt(uids[i]);

                    if (m_TargetZombie != null)
                    {
                        if (Globe.Distance(m_TargetZombie.GetPosition(), m_Position) < Globe.gGridSize * 0.5f)
                        {
                            Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower2.ToString()).Play(Globe.gVolume, 0f, 0f);

                            if (m_Template.GetBurns())
                            {
                                m_Msg.eType = EMessageType.Msg_BurnHit;
                                m_Msg.tTimeData = m_Template.GetElementTime(0);
                                // The burn message carries the template's plain damage, not its
                                // elemental damage.
                                m_Msg.fData = m_Template.GetDamage(0);
                                Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);

                                tNode.SetOcupied(false);
                                return false; //Is to self destruct this object;
                            }

                            if (m_Template.GetFreezes())
                            {
                                m_Msg.eType = EMessageType.Msg_FreezeHit;
                                m_Msg.tTimeData = m_Template.GetElementTime(0);
                                Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);
                                tNode.SetOcupied(false);
                                return false; //Is to self destruct this object;
                            }

                            m_Msg.eType = EMessageType.Msg_Hit;
                            m_Msg.fData = m_Template.GetDamage(0);
                            Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);
                            tNode.SetOcupied(false);
                            return false; //Is to self destruct this object;
                        }

                    }
                }
            }
            // true keeps the mine alive while no zombie is close enough.
            return true;
        }
    }
}
