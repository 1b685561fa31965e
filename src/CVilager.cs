/*
 * Defines the template and behaviour of a villager unit. Each Update first checks whether any
 * base's unit is within half a tile, which kills the villager. Otherwise it runs the heal
 * countdown, reads its messages and steps along its path. A harvest order sets the target and
 * builds a route with UseTranTable, which SmoothPath then rewrites, and MoveTo walks that route
 * node by node. Healing ends the villager: after five seconds at the ordered position it sends its
 * cash drop and sets its health to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    /// <summary>
    /// Adds cash drop, maximum health and speed to the base template; the constructor stores them
    /// through the properties.
    /// </summary>
    public class VilagerTemplate : EntityTemplate
    {
        public VilagerTemplate(string sType, string sName, string sTexture, float fSize, float fMaxHeath, float iSpeed, float fCashDrop)
            : base(sType, sName, sTexture, fSize)

        {
            m_CashDrop = fCashDrop;
            m_MaxHealth = fMaxHeath;
            m_Speed = iSpeed;
        }
        public float m_CashDrop
        {
            get { return cashDrop; }
            set { cashDrop = value; }
        }
        public float m_MaxHealth
        {
            get { return maxHealth; }
            set { maxHealth = value; }
        }
        public float m_Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        private float cashDrop;
        private float maxHealth;
        private float speed;
    }

    class CVilager : CEntity
    {  
        public CVilager(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, Vector2 vTileNumber)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, vTileNumber)
        {
            m_Template = (VilagerTemplate)tTemplate;

            m_Path = new List<Vector2>();
            // Movement uses this fixed step of 1.0 per Update; the template's m_Speed is kept
            // separately.
            m_Speed = 1.0f;
            m_OldPos = new Vector2(0, 0);
            m_Health = m_Template.m_MaxHealth;
            m_State = eState.Idel;            
        }
        /// <summary>
        /// Same next-hop walk as in CPlayerBase, except that the length check runs before a node is
        /// added, so more than 101 nodes clears the path. A found route is then smoothed.
        /// </summary>
        protected void UseTranTable()
        {
            int iFrom = Globe.Hash(m_Position);
            int iTo = Globe.Hash(m_TargetPos);

            m_Path.Clear();
            if (LevelHolderAndLoader.gMapTranTable != null)
            {
                while (iFrom != iTo)
                {
                    if (iFrom != -1 && iFrom != 0 && iTo != -1 && iTo != 0)
                    {
                        iFrom = LevelHolderAndLoader.gMapTranTable[iFrom, iTo];
                        if (m_Path.Count > 100) 
                        {
                            iFrom = -1;
                        }
                        if (iFrom != -1 && iFrom != 0)
                        {
                            CNode uNode = (CNode)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gMapNodesUID[iFrom]);
                            m_Path.Add(uNode.GetPosition());
                        }
                    }
                    if (iFrom == -1 || iTo == -1 || iFrom == 0 || iTo == 0)
                    {
                        m_Path.Clear();
                        break;
                    }
                }
                m_Path.TrimExcess();
                SmoothPath();
            }
        }
        /// <summary>
        /// A path with more than 4 points is replaced by a blend of each run of four points. Output
        /// i is mostly point i+2, with small pulls from points i, i+1 and i+3, and the weights sum
        /// to 1. Example: x values 0, 10, 20, 30 blend to 17.5. n points give n-4 blends, and
        /// m_TargetPos is added at the end; shorter paths stay unchanged.
        /// </summary>
        protected void SmoothPath()
        {
            List<Vector2> SmoothedPath = new List<Vector2>();
            Vector2 pos = new Vector2(0, 0);

            float w0 = -0.0234375f;
            float w1 = 0.2265625f;
            float w2 = 0.8671875f;
            float w3 = -0.0703125f;

            int count = 0;

            if (m_Path.Count > 4)
            {
                for (int i = 0; i < m_Path.Count - 4; i++)
                {
                    count = count + 1;

                    pos.X = m_Path.ElementAt(i).X * w0 + m_Path.ElementAt(i + 1).X * w1 + m_Path.ElementAt(i + 2).X * w2 + m_Path.ElementAt(i + 3).X * w3;
                    pos.Y = m_Path.ElementAt(i).Y * w0 + m_Path.ElementAt(i + 1).Y * w1 + m_Path.ElementAt(i + 2).Y * w2 + m_Path.ElementAt(i + 3).Y * w3;

                    SmoothedPath.Add(pos);
                }
                m_Path = SmoothedPath;
                // Adding after the swap still reaches m_Path, because both names refer to the same
                // list.
                SmoothedPath.Add(m_TargetPos);
            }
            
        }
        /// <summary>
        /// Turns to face the current target first. Then, only if a path exists, it takes the first
        /// node as the target and moves m_Speed toward it. A node within 0.5 is dropped, but the
        /// last node never is, so it stays the target. With an empty path only the rotation
        /// changes.
        /// </summary>
        protected void MoveTo()
        {
            float dx = m_Position.X - m_TargetPos.X;
            float dy = m_Position.Y - m_TargetPos.Y;
            float dist = dx * dx + dy * dy;
            dist = (float)Math.Sqrt(dist);

            dx = m_Position.X - m_TargetPos.X;
            dy = m_Position.Y - m_TargetPos.Y;
            dx /= dist;
            dy /= dist;
            m_Rotation = (float)Math.Atan2(-dx, dy);

            
            if (m_Path.Count > 0)
            {
                m_TargetPos = m_Path.First();
                Vector2 newDir;

                newDir.X = m_Position.X - m_TargetPos.X;
                newDir.Y = m_Position.Y - m_TargetPos.Y;
                dist = newDir.X * newDir.X + newDir.Y * newDir.Y;
                dist = (float)Math.Sqrt(dist);
                newDir.X = newDir.X / dist;
                newDir.Y = newDir.Y / dist;

                if (m_Position != m_TargetPos)
                {
                    m_Position.X = m_Position.X - newDir.X * m_Speed;
                    m_Position.Y = m_Position.Y - newDir.Y * m_Speed;
                }
                if (m_Path.Count > 1)
                {
                    if (Globe.Distance(m_Position, m_TargetPos) <= 0.5f)
                    {
                        m_Path.RemoveAt(0);
                        m_Path.TrimExcess();
                        m_TargetPos = m_Path.First();
                    }
                }
            }
        }
        /// <summary>
        /// Counts down only while within 0.5 of the ordered position in m_Msg.vData. The tick is
        /// never reset, because reaching zero sets health to 0 and the next Update returns false.
        /// The message goes to m_Msg.iData, the UID given in the order.
        /// </summary>
        private void HealCity(GameTime gameTime)
        {                        
            float Dist = Globe.Distance(m_Msg.vData, m_Position);

            if (Dist < 0.5f)
            {
                tMiningTick -= gameTime.ElapsedGameTime;//Update Mining Tick Timer
                
                if (tMiningTick <= TimeSpan.Zero)//If it's time
                {
                    tMsg.fData = m_Template.m_CashDrop;

                    tMsg.eType = EMessageType.Msg_Heald;//Skickar iväg Meddelanden
                    tMsg.iFrom = GetUID();

                    Messanger.kMessanger.SendMessage(m_Msg.iData, tMsg);
                    m_Health = 0;
                }
            }
        }
        public override bool Update(GameTime gameTime)
        {
            foreach (var uBase in LevelHolderAndLoader.gBaseUIDs)
            {
                // Any unit of any base within half a tile sets health to 0. This test runs before
                // healing, so a villager that is caught never heals.
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(uBase);
                if (m_EnemyBase != null)
                {
                    List<int> UIDs = null;
                    m_EnemyBase.GetUnitUIDs(ref UIDs);
                    int[] UnitsAtBase = UIDs.ToArray();
                    int iFrom = LevelHolderAndLoader.gMapNodesUID[Globe.Hash(m_Position)];
                    for (int i = 0; i < UnitsAtBase.Count(); i++)
                    {
                        CZombie Unit = (CZombie)Globe.gEntMan.GetEnt(UnitsAtBase[i]);
                        if (Unit != null)
                        {
                            float oDistance = Globe.Distance(Unit.GetPosition(), m_Position);
                            if (oDistance < Globe.gGridSize * 0.5f)
                            {
                                m_Health = 0;
                            }
                        }
                    }
                }
            }

            if (m_Health <= 0)
            {
                return false;
            }           

            HealCity(gameTime);     

            // Every fetched message, not only a harvest order, replaces m_Msg, so HealCity's
            // target follows the last message read. HealCity above ran with the previous frame's
            // message.
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                if (m_Msg.eType == EMessageType.Msg_Harvest)
                {
                    m_Owner = m_Msg.iFrom;
                    m_State = eState.Harvesting;
                    m_TargetPos = m_Msg.vData;//Resource Pos
                    UseTranTable();
                }
            }
            if (m_Path.Count <= 0) 
            {
                // The loop keeps only the entity of the last entry in gResourceUIDs. Because
                // MoveTo does not move on an empty path, this target only turns the villager to
                // face it.
                KeyItem tResource = null;
                foreach (int iResourceUID in LevelHolderAndLoader.gResourceUIDs)
                {
                    tResource = (KeyItem)Globe.gEntMan.GetEnt(iResourceUID);
                }
                if (tResource != null)
                {
                    m_TargetPos = tResource.GetPosition();
                }
            }
            MoveTo();
            return true;
        }
        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }
        protected VilagerTemplate m_Template;
        protected float m_Health;
        protected List<Vector2> m_Path;
        protected Vector2 m_TargetPos;
        protected Vector2 m_OldPos;
        protected CBase m_EnemyBase;
        protected float m_Speed;
        /// <summary>
        /// UID of the base that sent the harvest order.
        /// </summary>
        protected int m_Owner;
        protected TimeSpan tMiningTick = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Outgoing message, kept apart from m_Msg so that sending leaves the received order
        /// intact.
        /// </summary>
        protected SMessage tMsg;
    }
}
