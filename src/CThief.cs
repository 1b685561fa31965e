/*
 * Thief unit built on the villager class that gets its owner and target by message. Each update it
 * drains its messages, and each Msg_Theif sets the owner and target and switches it to the
 * stealing state. Steal then checks every base: reaching one sends a theft message carrying the
 * cash drop to every non-null player and to that base. Both reaching a base and touching any of
 * that base's units zero its health, after which Update returns false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    class CThief : CVilager
    {
        public CThief(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, Vector2 vTileNumber)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, vTileNumber)
        {
            m_Template = (VilagerTemplate)tTemplate;
            m_Path = new List<Vector2>();
            m_Speed = 1.0f;
            m_OldPos = new Vector2(0, 0);
            m_Health = m_Template.m_MaxHealth;
            m_State = eState.Idel;
        }

        private void Steal()
        {
            foreach (int i in LevelHolderAndLoader.gBaseUIDs)
            {

                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(i);

                if (m_EnemyBase != null)
                {
                    // Contact means closer than half a grid cell; with a 32-unit grid, that is
                    // within 16 units.
                    if (Globe.Distance(m_EnemyBase.GetPosition(),m_Position) < Globe.gGridSize * 0.5f)
                    {
                        // Only eType and fData are set here; the other fields of m_Msg keep
                        // whatever the last fetched message put there.
                        m_Msg.fData = m_Template.m_CashDrop;

                        foreach (CPlayer cPlayer in Globe.gPlayers)
                        {
                            if (cPlayer != null)
                            {
                                m_Msg.eType = EMessageType.Msg_Theif;
                                Messanger.kMessanger.SendMessage(cPlayer.GetUID(), m_Msg);
                            }
                        }

                        m_Msg.eType = EMessageType.Msg_Theif;
                        Messanger.kMessanger.SendMessage(i, m_Msg);

                        // Zero health makes the health check in Update return false, so the
                        // manager removes the thief at the end of its update pass.
                        m_Health = 0;
                    }
                    List<int>taBuildingZombies = null;
                    m_EnemyBase.GetUnitUIDs(ref taBuildingZombies);
                    int[] ia = taBuildingZombies.ToArray();

                    int iMyIndex = LevelHolderAndLoader.gMapNodesUID[Globe.Hash(m_Position)];
                    for (int i2 = 0; i2 < ia.Count(); i2++)
                    {
                        CZombie cZombie = (CZombie)Globe.gEntMan.GetEnt(ia[i2]);

                        if (cZombie != null)
                        {
                            if (Globe.Distance(cZombie.GetPosition(), m_Position) < Globe.gGridSize *0.5f)
                            {
                                m_Health = 0;
                            }
                        }
                    }
                }
            }
        }
        //==============Overridden functions======

        public override bool Update(GameTime gameTime)
        {
            List<int>taBuildingZombies = null;
            foreach (int i in LevelHolderAndLoader.gBaseUIDs)
            {
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(i);
                m_EnemyBase.GetUnitUIDs(ref taBuildingZombies);
            }
                // All queued messages are drained; if several Msg_Theif arrive, the last one sets
                // the owner and target.
                while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
                {

                    if (m_Msg.eType == EMessageType.Msg_Theif)
                    {
                        m_Owner = m_Msg.iFrom;
                        m_TargetPos = m_Msg.vData;
                        UseTranTable();
                        m_State = eState.Stealing;
                    }
                }
                Steal();
            if (m_Health <= 0)
                return false;
            // The thief moves only while the unit list left by the loop above is non-empty.
            if (taBuildingZombies.Count > 0)
            MoveTo();
            return true;
        }
        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }

    }
}
