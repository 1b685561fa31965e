/*
 * A tower with no level cap: damage, upgrade cost and sell value grow linearly with m_Level from
 * the template's level-0 values. Each Update first handles upgrade requests, then either fires or
 * counts down a cooldown taken from the level-0 rate of fire. Fire walks every enemy base's unit
 * list, sends elemental and hit messages to the chosen zombie through the messenger and spawns a
 * projectile. DrawRange shows the range ring and switches the sprite row when a player stands
 * within half a grid cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    class CInfiniteTower : CTowerBase
    {
        CZombie m_TargetZombie;

        public CInfiniteTower(int iUID,
            EntityTemplate tTemplate,
            string sName,
            Vector2 vPos,
            float fDepth,
            Vector2 vTileNumber,
            Color cRenderColour,
            int iOwner) : base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber, cRenderColour, iOwner)
        {

        }

        public override bool Update(GameTime gameTime)
        {
            // Upgrade drains this tower's whole message queue, so messages of other types are
            // dropped there.
            Upgrade();

            // m_Fired stays false when no target is found, so the tower tries again next frame
            // without waiting for the cooldown.
            if (!m_Fired)
                Fire();
            else
            {
                m_FireTick += gameTime.ElapsedGameTime;

                if (m_FireTick >= m_Template.GetRateOfFire(0))
                {
                    m_Fired = false;
                    m_FireTick = TimeSpan.Zero;
                }
            }

            return base.Update(gameTime);
        }


        public override string GetDetails()
        {
            string sReturn = "";

            // The sell price is half the scaled upgrade cost; with a base cost of 10 at level 2,
            // it is (10 × 2 + 1) × 0.5 = 10.5.
            sReturn = sReturn + GetName() + "lv: " + m_Level + " <Next Lv>" + "\nDamage: " + ReturnInfiniteLevelData(m_Template.GetDamage(0)) + "\nRate of Fire: " 
                + m_Template.GetRateOfFire(0).TotalSeconds + "\nUpgrade Cost " + ReturnInfiniteLevelData(m_Template.GetBuildCost(0)) +
                "\nRange: " + m_Template.GetRange(0) + "\nSell for: " + ReturnInfiniteLevelData(m_Template.GetBuildCost(0)) * 0.5f;

            if(m_Template.GetBurns())
            {
                sReturn = sReturn + "\nBURNS! For: " + m_Template.GetElementalDamage(0) + " / " + m_Template.GetElementTime(0).TotalSeconds;
            }

            if(m_Template.GetFreezes())
            {
                sReturn = sReturn + "\nFreezes! For: " + m_Template.GetElementTime(0).TotalSeconds;
            }
            return sReturn;
        }

        private float ReturnInfiniteLevelData(float fData)
        {
            // Multiplication comes first: a base value of 10 gives 31 at level 3 and 1 at level 0.
            return fData * m_Level + 1.0f;
        }

        public override void Upgrade()
        {
            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Message))
            {
                if (m_Message.eType == EMessageType.Msg_Upgrade)
                {
                    m_Message.eType = EMessageType.Msg_Upgrade;

                    // fData carries the funds the sender offers. When they cover the cost at the
                    // current level, the tower sends the actual cost back to the sender in a
                    // Msg_Upgrade message, then raises its level. Offers that are too small get no
                    // reply.
                    if (m_Message.fData >= ReturnInfiniteLevelData(m_Template.GetBuildCost(0)))
                    {
                        m_Message.eType = EMessageType.Msg_Upgrade;
                        m_Message.fData = ReturnInfiniteLevelData(m_Template.GetBuildCost(0));
                        Messanger.kMessanger.SendMessage(m_Message.iFrom, m_Message);
                        m_Level++;
                        // Size grows by 0.1 per upgrade until it reaches 1.0 or more.
                        if (m_Size < 1.0f)
                        {
                            m_Size += 0.1f;
                        }
                    }
                }
            }
        }

        public override void Fire()
        {
            // Each base's list is copied with ToArray so that changes to it during the loop do not
            // affect the scan.
            foreach (int key in LevelHolderAndLoader.gBaseUIDs)
            {
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(key);

                List<int> fUnitUIDs = null;
                m_EnemyBase.GetUnitUIDs(ref fUnitUIDs);

                int[] uids = fUnitUIDs.ToArray();
                for (int i = 0; i < uids.Count(); ++i)
                {
                    m_TargetZombie = (CZombie)Globe.gEntMan.GetEnt(uids[i]);

                    if (m_TargetZombie != null)
                    {
                        if (Globe.Distance(m_TargetZombie.GetPosition(), m_Position) < m_Template.GetRange(0))
                        {
                            // A zombie already burnt or frozen by this tower's effect is passed
                            // over for the next zombie of that base.
                            if (m_TargetZombie.GetBurnt() && m_Template.GetBurns() || 
                                m_TargetZombie.GetFrozen() && m_Template.GetFreezes())
                            {
                                continue;
                            }

                            // Set when an elemental sound has already played, so the basic shot
                            // sound is skipped.
                            bool bSkip = false;

                            if (m_Template.GetBurns())
                            {
                                m_Msg.eType = EMessageType.Msg_BurnHit;
                                m_Msg.tTimeData = m_Template.GetElementTime(0);
                                m_Msg.fData = m_Template.GetElementalDamage(0);
                                Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower1.ToString()).Play(Globe.gVolume, 0f, 0f);
                                bSkip = true;

                                Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);
                            }

                            if (m_Template.GetFreezes())
                            {
                                m_Msg.eType = EMessageType.Msg_FreezeHit;
                                m_Msg.tTimeData = m_Template.GetElementTime(0);
                                Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower3.ToString()).Play(Globe.gVolume, 0f, 0f);
                                bSkip = true;

                                Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);

                            }
                            // Direction from the target toward the tower, normalised, which is
                            // given to the projectile.
                            Vector2 vRotation = new Vector2(m_Position.X - m_TargetZombie.GetPosition().X, m_Position.Y - m_TargetZombie.GetPosition().Y);
                            vRotation = Vector2.Normalize(vRotation);

                            Globe.gEntMan.CreateProjectile("PowPow", "PowPow!", m_Position, 0.1f, new Vector2(0, 0), vRotation, 
                                GetRot(m_TargetZombie.GetPosition(), m_Position));

                            // m_Msg is reused, so the hit message still carries the tTimeData set
                            // above.
                            m_Msg.eType = EMessageType.Msg_Hit;
                            m_Msg.fData = ReturnInfiniteLevelData(m_Template.GetDamage(0));
                            if (!bSkip)
                            {
                                Globe.gSoundManager.GetSound(Globe.Sounds.BasicTower1.ToString()).Play(0.2f * Globe.gVolume, 0f, 0f);
                            }
                            Messanger.kMessanger.SendMessage(m_TargetZombie.GetUID(), m_Msg);
                            m_Rotation = GetRot(m_TargetZombie.GetPosition(), m_Position);
                            m_Fired = true;
                            // break leaves only the loop over this base's units, so one call can
                            // hit one zombie from each base.
                            break;

                        }
                    }
                }
            }
        }

        public override void DrawRange(SpriteBatch theSpriteBatch)
        {
            foreach (CPlayer p in Globe.gPlayers)
            {
                if(p!=null)
                {
                    if (Globe.Distance(p.GetPosition(), m_Position) < Globe.gGridSize * 0.5f)
                    {
                        // The range texture is drawn around origin (15, 15) at a scale of range /
                        // 15; a range of 150 draws at scale 10.
                        theSpriteBatch.Draw(m_RangeTexture, m_Position, null,
                            Color.Orange, 0.0f,
                            new Vector2(15.0f, 15.0f),
                            m_Template.GetRange(0) / 15.0f,
                            SpriteEffects.None,
                            0.2f);
                        // Sprite row 1 marks the tower while a player is near; row 0 is used
                        // otherwise.
                        m_CurrentSprite.Y = 1f;
                        // A player further on in the array does not reset the marker.
                        break;
                    }
                    else { m_CurrentSprite.Y = 0f; }
                }

            }
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }
    }
}
