/*
 * An enemy base that spends a resource pool on zombies in timed waves, sends its idle zombies to
 * harvest resource points, and changes the pool as messages arrive. Update drives it each frame:
 * it spawns while a wave is active, marks the base spent once it can neither afford the first
 * zombie type nor has units left, gives harvest orders to idle units, then drains its message
 * queue. Harvest targets come from BestPOI, which uses UseTranTable to measure path lengths to
 * each resource, posts them to the global blackboard and takes the blackboard's best pick. The
 * field tEnt is shared scratch state: ClosestsPOI and BestPOI write the chosen target there and
 * SendUnitToHarvest reads it straight after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    public class CBase : CEntity
    {
        /// <summary>
        /// Countdown to the next spawn; it is reset to m_SquadDeployTime after each spawn and again
        /// when a wave ends.
        /// </summary>
        private TimeSpan m_TimeSpanTick;
        private TimeSpan m_SquadDeployTime;
        private TimeSpan tTime = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Scratch target written by ClosestsPOI and BestPOI and read by SendUnitToHarvest right
        /// after BestPOI returns.
        /// </summary>
        private CEntity tEnt = null;
        private BaseTemplate m_Template;
        /// <summary>
        /// Every living unit spawned here; entries leave only on a Msg_Died message, and towers
        /// read this list through GetUnitUIDs.
        /// </summary>
        private List<int> m_UnitUIDS;
        /// <summary>
        /// Newly spawned units still waiting for their first harvest order. m_IdelRemove buffers
        /// removals, because removing from m_IdelList inside its own foreach would throw.
        /// </summary>
        private List<int> m_IdelList;
        private List<int> m_IdelRemove;
        private Vector2 m_TargetPos;
        /// <summary>
        /// Node positions built by UseTranTable; BestPOI uses only its Count as the path length.
        /// </summary>
        private List<Vector2> m_Path;
        private float m_Resource;
        private int m_CurrentLevel;
        /// <summary>
        /// Zombies spawned so far in the current wave, compared against m_UnitToSpawn.
        /// </summary>
        private int m_WaveCount = 0;
        /// <summary>
        /// Wave size, which starts at 6 and grows by one after each completed wave.
        /// </summary>
        private int m_UnitToSpawn;

        /// <summary>
        /// Bonus passed to every spawned zombie; it grows at the end of each wave.
        /// </summary>
        private float m_ZombieExtraHP = 0.0f;
        private bool m_BeginWave;
        private bool m_InfiniteResources = false;
        // Set once this base has been taken off the global enemy base count.
        private bool m_Spent = false;

        public string GetWaveAndExtraHP()
        {
            return "Enemy Resources: " + m_Resource + "\nCurrent Wave: " + CMainGame.gWave + "\nHp Bonus: " +
                m_ZombieExtraHP.ToString() + "\n" + m_UnitToSpawn.ToString() + " * Zombies Next" ;
        }

        public bool GetBeginWave()
        {
            return m_BeginWave;
        }

        /// <summary>
        /// Hands out the base's own list reference, so callers see later changes; the towers copy
        /// it with ToArray before they loop over it.
        /// </summary>
        public void GetUnitUIDs(ref List<int> refUIDs)
        {
            refUIDs = m_UnitUIDS;
        }

        public float GetResources()
        {
            return m_Resource;
        }

        public CBase(int iUID,
            BaseTemplate tTemplate,
            string sName,
            Vector2 vStartingPos,
            float fDepth,
            Vector2 vTileNumber,
            int iLevel)
            : base(iUID,
                tTemplate,
                sName,
                vStartingPos,
                fDepth,
                vTileNumber)
        {
            m_Template = tTemplate;
            // A positive level gives 500 per level, so level 3 starts with 1500. Level 0 or below,
            // which is what the challenge map passes as -1, sets infinite resources: the pool
            // stays at 9000.1, so cost checks pass and SpawnUnit never deducts.
            if (iLevel > 0)
            {
                m_Resource = 500 * iLevel;
            }
            else
            {
                m_InfiniteResources = true;
                m_Resource = 9000.1f; 
            }
            
            m_UnitToSpawn = 6;
            m_CurrentLevel = iLevel;
            m_SquadDeployTime = TimeSpan.FromSeconds(1);
            // The first spawn waits a full deploy interval.
            m_TimeSpanTick = m_SquadDeployTime;

            m_UnitUIDS = new List<int>();
            m_IdelList = new List<int>();
            m_IdelRemove = new List<int>();

            m_BeginWave = false;
            m_Path = new List<Vector2>();
        }

        /// <summary>
        /// Picks the nearest non-depleted resource by straight-line distance, limited to 90000; if
        /// none qualifies, iBestUID stays 0 and tEnt becomes whatever the entity manager returns
        /// for UID 0.
        /// </summary>
        private void ClosestsPOI(int iUID)
        {
            float fDistane = 90000f;
            int iBestUID = 0;
            foreach (int iPOIKey in LevelHolderAndLoader.gResourceUIDs)
            {
                tEnt = Globe.gEntMan.GetEnt(iPOIKey);
                KeyItem tPOI = (KeyItem)tEnt;
                if (!tPOI.IsDepleated())
                {
                    float fNewDist = Globe.Distance(tPOI.GetPosition(), GetPosition());
                    if (fNewDist < fDistane)
                    {
                        fDistane = fNewDist;
                        iBestUID = iPOIKey;
                    }
                }
            }

            tEnt = Globe.gEntMan.GetEnt(iBestUID);
        }

        /// <summary>
        /// Globe.Hash turns a position into a node index, and gMapTranTable[start, target] gives
        /// the next node toward the target; each hop adds that node's position. For example, with
        /// table[12,40] = 13 and table[13,40] = 40, the path holds the positions of nodes 13 and
        /// 40. An index of -1 or 0 on either end, or a path reaching 200 nodes, empties the path,
        /// so an empty path means no usable route. The same holds when the table is null or start
        /// equals target.
        /// </summary>
        private void UseTranTable()
        {
            int iStart = Globe.Hash(m_Position);
            int iTar = Globe.Hash(m_TargetPos);

            m_Path.Clear();

            if (LevelHolderAndLoader.gMapTranTable != null)
            {
                while (iStart != iTar)
                {
                    if (iStart != -1 && iStart != 0)
                    {
                        if (iTar != -1 && iTar != 0)
                        {
                            iStart = LevelHolderAndLoader.gMapTranTable[iStart, iTar];
                            if (iStart != -1 && iStart != 0)
                            {
                                if (m_Path.Count < 200)
                                {
                                    int newUID = LevelHolderAndLoader.gMapNodesUID[iStart];
                                    CNode tCnode = (CNode)Globe.gEntMan.GetEnt(newUID);
                                    m_Path.Add(tCnode.GetPosition());
                                }
                                else
                                {
                                    // Forcing -1 makes the check below clear the path and leave
                                    // the loop.
                                    iStart = -1;
                                }

                            }
                        }
                    }
                    if (iStart == -1 || iTar == -1 || iStart == 0 || iTar == 0)
                    {
                        m_Path.Clear();
                        break;
                    }
                }
                m_Path.TrimExcess();
            }
        }

        /// <summary>
        /// For each resource, posts (resource count, path length) to the blackboard, or removes the
        /// entry when no path exists, then takes the blackboard's best resource. This overwrites
        /// m_TargetPos and leaves m_Path empty.
        /// </summary>
        private void BestPOI()
        {
            KeyItem tPOI = null;

            if (LevelHolderAndLoader.gResourceUIDs.Count > 0)
            {
                tPOI = (KeyItem)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gResourceUIDs.First());
            }

            for(int i = 0; i < LevelHolderAndLoader.gResourceUIDs.Count; ++i)
            {
                int iKey = LevelHolderAndLoader.gResourceUIDs[i];
                tPOI = (KeyItem)Globe.gEntMan.GetEnt(iKey);
                m_TargetPos = tPOI.GetPosition();
                UseTranTable();
                if (m_Path.Count > 0)
                {
                    Globe.gBlackBoard.AddToResourceBlackBoard(iKey, new Vector2(tPOI.GetResourceCount(), m_Path.Count));
                }
                else
                {
                    Globe.gBlackBoard.RemoveFromResourceBlackBoard(iKey);
                }

                m_Path.TrimExcess();
                m_Path.Clear();
            }

            tEnt = Globe.gEntMan.GetEnt(Globe.gBlackBoard.GetBestResource());

            // When the blackboard names no entity, the fallback is the last resource the loop
            // visited. With no resources at all, tEnt stays null and SendUnitToHarvest sends
            // nothing.
            if(tEnt == null)
            {
                tEnt = tPOI;
            }
        }

        private void SendUnitToHarvest(int iUID)
        {

            // A unit that no longer resolves is removed from the entity manager instead of being
            // given an order.
            if (Globe.gEntMan.GetEnt(iUID) != null)
            {
                BestPOI();
                if (tEnt != null)
                {
                    // m_Msg is a reused field, so every part the harvest order relies on is set
                    // again before sending.
                    m_Msg.iFrom = GetUID();
                    m_Msg.vData = tEnt.GetPosition();
                    m_Msg.iData = tEnt.GetUID();
                    m_Msg.eType = EMessageType.Msg_Harvest;
                    Messanger.kMessanger.SendMessage(iUID, m_Msg);
                }
            }
            else
            {
                Globe.gEntMan.RemoveEntity(iUID);
            }
        }

        //Spawns a zombie
        private void SpawnUnit(eZombieTypes eZombie, float fBonusLevel)
        {

            // Default prefab when the requested type costs more than the pool holds.
            string sPrefab = m_Template.m_Zombies[0].GetName();

            if (m_Resource >= m_Template.m_Zombies[(int)eZombie].GetBuildCost())
            {
                if (!m_InfiniteResources)
                {
                    m_Resource -= m_Template.m_Zombies[(int)eZombie].GetBuildCost();
                }
                
                sPrefab = m_Template.m_Zombies[(int)eZombie].GetName();
            }
            else
            {
                // When the base cannot afford the zombie, the pool drops to zero and a zombie is
                // still created, with the first template's prefab but the requested type's texture
                // offset.
                m_Resource = 0f;
            }

            int newUnitUID = Globe.gEntMan.CreateZombie(sPrefab, "Tim", m_Position, 0.1f, m_Template.m_Zombies[(int)eZombie].GetTextureOfset(), fBonusLevel);
            m_UnitUIDS.Add(newUnitUID);
            // Listing the unit as idle makes the next Update send it a harvest order.
            m_IdelList.Add(newUnitUID);
        }

        //Checks the gameTime and does some fancy stuff to figre out which wave and type to send
        private void SelectUnitToSpawn(GameTime gameTime)
        {
            
            // Spawning pauses while tracked and idle units together reach 500.
            if (m_UnitUIDS.Count() + m_IdelList.Count() < 500)
            {
                m_TimeSpanTick -= gameTime.ElapsedGameTime;

                if (m_TimeSpanTick <= TimeSpan.Zero && m_BeginWave == true)
                {
                    if (m_WaveCount < m_UnitToSpawn)
                    {
                        eZombieTypes eZombieType = Globe.gBlackBoard.GetMostHits();

                        // Next(0, 100) is 0 to 99, so about 75% of spawns use the type the
                        // blackboard reports the most hits for. Otherwise, after wave 5 one of the
                        // first four templates is picked (Next(0, 4) gives 0 to 3); before that
                        // the spawn is Basic.
                        int random = Globe.gRandy.Next(0, 100);
                        if (random >= 25)
                        {
                            SpawnUnit(eZombieType, m_ZombieExtraHP);
                        }
                        else if(CMainGame.gWave > 5)
                        {
                            random = Globe.gRandy.Next(0, 4);
                            SpawnUnit(m_Template.m_Zombies[random].GetZombieType(), m_ZombieExtraHP);
                        }
                        else
                        {
                            SpawnUnit(eZombieTypes.Basic, m_ZombieExtraHP);
                        }
                        
                        
                        m_WaveCount++;
                        m_TimeSpanTick = m_SquadDeployTime;
                    }
                    else
                    {
                        // Wave finished: the next wave is one zombie bigger and the HP bonus grows
                        // by 1 + 0.15 × wave, so wave 4 adds 1.6. Spawning stops until a
                        // Msg_SendNextWave message arrives.
                        m_TimeSpanTick = m_SquadDeployTime;
                        m_UnitToSpawn++;
                        m_ZombieExtraHP += 1f + (0.15f * CMainGame.gWave);
                        m_BeginWave = false;
                        m_WaveCount = 0;
                    }
                }
            }
        }

        public override bool Update(GameTime gameTime)
        {
            //If the base is inuse make a spawning type
            if (m_BeginWave)
            {
                SelectUnitToSpawn(gameTime);
            }

            //If the base isn't inuse and has no more resources
            //Decrease the enemy base count, once
            if (!m_Spent && m_Resource < m_Template.m_Zombies[0].GetBuildCost() && m_IdelList.Count <= 0 && m_UnitUIDS.Count <= 0)
            {
                m_Spent = true;
                Globe.DecreaseEnemyBaseCount();
            }

            //Construcst loop
            for(int i = 0; i < m_UnitUIDS.Count; ++i )
            {
                // Units that report Idel get a fresh harvest order every frame until their state
                // changes.
                if (Globe.gEntMan.GetEnt(m_UnitUIDS[i]) != null)
                {
                    if (Globe.gEntMan.GetEnt(m_UnitUIDS[i]).GetState() == eState.Idel)
                    {
                        SendUnitToHarvest(m_UnitUIDS[i]);
                    }
                }

            }

            //This solves the issue of this entity sending messages while the zombie is removed
            foreach (int iUID in m_IdelList)
            {
                if (Globe.gEntMan.GetEnt(iUID) != null)
                {
                    SendUnitToHarvest(iUID);
                    m_IdelRemove.Add(iUID);
                }
            }

            // Removal happens after the foreach above has finished with m_IdelList.
            foreach (int iUID in m_IdelRemove)
            {
                m_IdelList.Remove(iUID);
            }
            m_IdelRemove.Clear();

            //Messanger loop
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                if(m_Msg.eType == EMessageType.Msg_Idel)
                {
                    SendUnitToHarvest(m_Msg.iFrom);
                }

                if(m_Msg.eType == EMessageType.Msg_Died)
                {
                    m_UnitUIDS.Remove(m_Msg.iFrom);
                }

                if(m_Msg.eType == EMessageType.Msg_Theif)
                {
                    // A theft larger than or equal to the pool leaves the pool unchanged.
                    if (m_Resource > m_Msg.fData)
                    {
                        m_Resource -= m_Msg.fData;
                    }
                }

                if(m_Msg.eType == EMessageType.Msg_Mined)
                {
                    m_Resource += m_Msg.fData;
                }

                if(m_Msg.eType == EMessageType.Msg_SendNextWave)
                {
                    // This spent check uses an empty pool, unlike the build-cost check earlier in
                    // Update, and ignores the idle list.
                    if (!m_Spent && m_Resource <= 0f && m_UnitUIDS.Count <= 0)
                    {
                        m_Spent = true;
                        Globe.DecreaseEnemyBaseCount();
                    }

                    // A new wave starts only when no units remain. gWave is bumped by every base
                    // that starts a wave, so two bases can raise it twice from one message.
                    if (m_UnitUIDS.Count <= 0)
                    {
                        m_BeginWave = true;
                        CMainGame.gWave++;
                    }
                }
            }

            return base.Update(gameTime);
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            // Enemy bases are tinted green.
            base.Draw(theSpriteBatch, Color.Green);
        }
    }
}
