using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    /// <summary>
    /// Contains the shared functions for all the towers.
    /// </summary>
    public class CTowerBase : CEntity
    {
        protected int m_OwnerUID;

        private Color m_RenderColour;
        protected TowerTemplate m_Template;

        protected Texture2D m_RangeTexture;

        protected TimeSpan m_FireTick = TimeSpan.Zero;

        protected bool m_Fired = false;
        protected CBase m_EnemyBase;
        protected int m_Level;
        protected SMessage m_Message;

        /// <summary>
        /// Range texture load and projectile template creation run once for every tower built.
        /// </summary>
        public CTowerBase(int iUID, EntityTemplate tTemplate, string sName, Vector2 vPos,
            float fDepth, Vector2 vTileNumber, Color cRenderColour,int iOwner)
            :
            base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber)
        {

            // Tower size on the grid, apart from Globe.gGridSize.
            m_GridSize = 40.0f;
            m_Template = (TowerTemplate)tTemplate;
            m_Level = 0;
            m_RenderColour = cRenderColour;

            m_OwnerUID = iOwner;
            m_RangeTexture = Globe.gContentManager.Load<Texture2D>("Towers/Range");

            Globe.gEntMan.CreateProjectileTemplate("Projectile", "PowPow", "Projectile/Projectiles", 1.0f, 10.0f);
        }

        /// <summary>
        /// Half the build cost of the current level, e.g. a level cost of 120 sells for 60.
        /// </summary>
        public float GetSalePrice()
        {
            return m_Template.GetBuildCost(m_Level) * 0.5f;
        }

        public int GetLevel()
        {
            return m_Level;
        }

        protected float DotProduct(Vector2 v1, Vector2 v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }

        /// <summary>
        /// Angle in radians of v1 as seen from v2, measured by Atan2 from the positive X axis.
        /// </summary>
        protected float GetRot(Vector2 v1, Vector2 v2)
        {
            double x = v1.X - v2.X;
            double y = v1.Y - v2.Y;

            return (float)Math.Atan2(y,x);
        }

        /// <summary>
        /// Gets the enemy base and checkes whether any of the zombies are close enough, fires at the first one it finds.
        /// </summary>
        public virtual void Fire()
        {
            //Get the enemy base
            foreach (int iUID in LevelHolderAndLoader.gBaseUIDs)
            {
                m_EnemyBase = (CBase)Globe.gEntMan.GetEnt(iUID);

                //Get the list of UIDs for all the zombies in that base
                List<int> laZombies = null;
                // laZombies starts as null and is filled through the ref argument; ToArray below
                // throws if it is still null.
                m_EnemyBase.GetUnitUIDs(ref laZombies);
                //Convert it to an array (because of ReSharper)
                int[] iaZombies = laZombies.ToArray();

                //Loop through running getent to retrieve each zombie.
                for (int i = 0; i < iaZombies.Count(); i++)
                {
                    CZombie theZombie = (CZombie)Globe.gEntMan.GetEnt(iaZombies[i]);

                    //Distance check.
                    if (theZombie != null && Globe.Distance(theZombie.GetPosition(), m_Position) < m_Template.GetRange(m_Level))
                    {

                        //Skip this fire check if the zombie is already burning, and we're firing burnables, same for freezing.
                        if(theZombie.GetBurnt() && m_Template.GetBurns() || theZombie.GetFrozen() && m_Template.GetFreezes())
                        {
                            // Moves on to the next zombie of this base, so an affected zombie
                            // does not shield the ones further on in the list.
                            continue;
                        }

                        //This is so it doesen't play 2 sounds, if the tower can burn and freeze
                        bool bPlayed = false;

                        #region Weapon Mods
                        if (m_Template.GetBurns() == true)
                        {
                            // m_Msg is shared by all three messages; fields not set for a message
                            // keep what the last message left, so the freeze message takes the
                            // burn damage left in fData.
                            m_Msg.eType = EMessageType.Msg_BurnHit;
                            m_Msg.tTimeData = m_Template.GetElementTime(m_Level);
                            m_Msg.fData = m_Template.GetElementalDamage(m_Level);
                            //Play sound
                            Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower1.ToString()).Play(Globe.gVolume, 0,0);
                            bPlayed = true;
                            //Send him a message that he's gonna get burnt.
                            Messanger.kMessanger.SendMessage(theZombie.GetUID(), m_Msg);

                        }


                        if (m_Template.GetFreezes() == true)
                        {
                            m_Msg.eType = EMessageType.Msg_FreezeHit;
                            m_Msg.tTimeData = m_Template.GetElementTime(m_Level);

                            //Play sound
                            Globe.gSoundManager.GetSound(Globe.Sounds.FlameThrower3.ToString()).Play(Globe.gVolume, 0, 0);
                            bPlayed = true;
                            //Send him a message that he's gonna get frozen
                            Messanger.kMessanger.SendMessage(theZombie.GetUID(), m_Msg);

                        }
                        #endregion

                        //Direction from the zombie to the tower.
                        Vector2 vRotation = new Vector2(m_Position.X - theZombie.GetPosition().X, m_Position.Y - theZombie.GetPosition().Y);
                        // Normalize gives NaN parts when the zombie sits exactly on the tower.
                        vRotation = Vector2.Normalize(vRotation);
                        //Make new bullet
                        Globe.gEntMan.CreateProjectile("PowPow", "PowPow!", m_Position, 0.1f, new Vector2(0.0f, 0.0f),vRotation,GetRot(theZombie.GetPosition(),m_Position));
                       

                        //Send the zombie a message.
                        m_Msg.eType = EMessageType.Msg_Hit;
                        // Set after the elemental messages have gone out, so they are not affected
                        // by it.
                        m_Msg.fData = m_Template.GetDamage(m_Level);
                        //Only play the basic sound if no other sound has been played
                        if (bPlayed == false)
                        {
                            // The basic shot plays at a tenth of the set volume.
                            Globe.gSoundManager.GetSound(Globe.Sounds.BasicTower1.ToString()).Play(0.1f * Globe.gVolume, 0, 0);
                        }
                        //Send hit message.
                        Messanger.kMessanger.SendMessage(theZombie.GetUID(), m_Msg);

                        //Look at zombie.
                        m_Rotation = GetRot(theZombie.GetPosition(), m_Position);
                        // Blocks Fire until Update has counted up one fire interval.
                        m_Fired = true;

                        // One target per base each shot; with several bases, a tower can hit one
                        // zombie in each.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a string to fill the string box on screen.
        /// </summary>
        /// <returns></returns>
        public virtual string GetDetails()
        {



            string sFirstLine = "";

            // Below level 4 the stats shown are those of the next level, so level 4 is the highest
            // index read.
            if (m_Level < 4) //4 is max level
            {
                sFirstLine = sFirstLine + GetName() + " lv: " + m_Level + " <Next Lv>" + "\nDamage: " + m_Template.GetDamage(m_Level + 1) + "\nRate of Fire: " +
                    m_Template.GetRateOfFire(m_Level + 1).TotalSeconds + "\nUpgrade Cost " + m_Template.GetBuildCost(m_Level + 1) + "\nRange: " +
                    m_Template.GetRange(m_Level + 1) + "\nSell for: " + m_Template.GetBuildCost(m_Level) * 0.5f;
            }
            else
            {
                sFirstLine = sFirstLine + GetName() + " <MAX>" + "\nDamage: " + m_Template.GetDamage(m_Level) + "\nRate of Fire: " +
                    m_Template.GetRateOfFire(m_Level).TotalSeconds + "\nRange: " +
                    m_Template.GetRange(m_Level) + "\nSell for: " + m_Template.GetBuildCost(m_Level) * 0.5f;
            }

            if (m_Template.GetBurns() == true)
            {
                // Shown as damage / seconds for the current level, not the next one.
                sFirstLine = sFirstLine + "\nBURNS! For: " + m_Template.GetElementalDamage(m_Level) +
                    " / " + m_Template.GetElementTime(m_Level).TotalSeconds;
            }

            if(m_Template.GetFreezes()==true)
            {
                sFirstLine = sFirstLine + "\nFreezes! For: " + m_Template.GetElementTime(m_Level).TotalSeconds;
            }
            return sFirstLine;
        }
        /// <summary>
        /// Returns the start cost of the tower
        /// </summary>
        /// <returns></returns>
        public float GetPurchaseCost()
        {
            return m_Template.GetBuildCost(0);
        }


        public virtual void Upgrade()
        {
            //Check messages for upgrade
          

            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Message))
            {
                // Other message types are taken from the queue and dropped here.
                if (m_Message.eType == EMessageType.Msg_Upgrade)
                {
                    //Reply to the message sender with how much the upgrade costs
                    m_Message.eType = EMessageType.Msg_Upgrade;
                    //Don't upgrade if at max level.
                    if (m_Level + 1 < 5)
                    {
                        //Check if the player has enough cash.
                        if (m_Message.fData >= m_Template.GetBuildCost(m_Level + 1))
                        {
                            m_Message.eType = EMessageType.Msg_Upgrade;
                            // The cost of the new level is charged, the one tested above and
                            // shown as the upgrade cost.
                            m_Message.fData = m_Template.GetBuildCost(++m_Level);
                            Messanger.kMessanger.SendMessage(m_Message.iFrom, m_Message);

                            //Make the tower bigger.
                            m_Size += 0.1f;
                        }
                    }
                }
            }



        }

        public override bool Update(GameTime gameTime)
        {
            //Check for upgrade
            Upgrade();

            //Try to shoot the zombie's
            if (m_Fired == false)
            {
                Fire();
            }
            else
            {
                //Wait for the next reload.
                m_FireTick += gameTime.ElapsedGameTime;
                // Above level 4 the timer falls back to the level 4 rate.
                if (m_Level <= 4)
                {
                    if (m_FireTick >= m_Template.GetRateOfFire(m_Level))
                    {
                        m_Fired = false;
                        m_FireTick = TimeSpan.Zero;
                    }
                }
                else
                {
                    if (m_FireTick >= m_Template.GetRateOfFire(4))
                    {
                        m_Fired = false;
                        m_FireTick = TimeSpan.Zero;
                    }
                }


                
            }
            return base.Update(gameTime);
        }

        public virtual void DrawRange(SpriteBatch theSpriteBatch)
        {
            foreach (CPlayer player in Globe.gPlayers)
            {
                //Draw the range in the below scenarios
                if (player != null)
                {
                    //1. Player is within half a tile
                    if (Globe.Distance(player.GetPosition(), m_Position) < Globe.gGridSize * 0.5f)
                    {
                        //2. Show the range
                        theSpriteBatch.Draw(m_RangeTexture, m_Position, null, Color.White, 0.0f, new Vector2(15.0f, 15),
                     m_Template.GetRange(m_Level) / 15, SpriteEffects.None, 0.2f);
                        //3. Highlight the current level
                        if (m_Level < 4)
                        {
                            // Row 1 of the sprite sheet marks a tower that can still be upgraded
                            // while a player stands near it.
                            m_CurrentSprite.Y = 1.0f;
                        }
                        else
                        {
                            m_CurrentSprite.Y = 0.0f;
                        }
                        // A player further on in the array does not reset the row this one set.
                        break;
                    }
                    else

                    {
                        m_CurrentSprite.Y = 0.0f;
                    }
                }
            }



        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            DrawRange(theSpriteBatch);

            base.Draw(theSpriteBatch);

            //Draw level text
            theSpriteBatch.DrawString(Globe.gFont, m_Level.ToString(), m_Position, Color.GreenYellow, 0.0f, new Vector2(0, 0),
                Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
        }
    }
}
