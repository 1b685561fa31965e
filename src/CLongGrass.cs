/*
 * Grass node that can start a wild fight. An interact message counts only when the player can
 * fight, the patch is active and a random roll is above 70. A player without a healthy critter is
 * then hit with Msg_Hit; otherwise an encounter prompt is posted and m_Fight is set, and either
 * way the player gets Msg_Stuck. Any answer to the prompt sets m_ReadyToFight, and the next Update
 * that finds the player able to fight builds a random wild critter and switches to the wild fight.
 * After a trigger or a failed roll, the patch rests for 50 seconds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace norviNix
{
    [XmlInclude(typeof(CLongGrass))]
    [XmlInclude(typeof(CNode))]
    public class CLongGrass : CNode
    {
        /// <summary>
        /// Time spent inactive; after 50 seconds the patch becomes active again.
        /// </summary>
        private TimeSpan m_CoolDownTimer = TimeSpan.Zero;
        /// <summary>
        /// Set by the answer to this patch's prompt; the fight is built only when both this and
        /// m_Fight are set.
        /// </summary>
        private bool m_ReadyToFight = false;
        private Boolean m_Fight = false;

        public CLongGrass(int iUID, EntityTemplate tTemplate, string sName, Vector2 vStartingPos, float fDepth, CNode tNode)
            : base(iUID, tTemplate, sName, vStartingPos, fDepth, tNode)
        {
            m_Texture = null;

        }


        public CLongGrass()
        {

        }

        public override bool Update(GameTime gameTime)
        {
            if (!Active)
            {
                m_CoolDownTimer += gameTime.ElapsedGameTime;
                if (m_CoolDownTimer > TimeSpan.FromSeconds(50))
                {
                    Active = true;
                    m_CoolDownTimer = TimeSpan.Zero;
                }
            }
            if (Globe.gWaiting)
            {
                if (Active && m_Fight)
                {
                    // Any answer to this patch's own encounter prompt arms the fight for the next
                    // frames.
                    if (Globe.gResponce != 0)
                    {
                        m_ReadyToFight = true;
                        Active = false;
                    }
                }
            }
            if (Globe.gPlayer.GetCanFight())
            {
                if (m_Fight)
                {
                    if (m_ReadyToFight)
                    {
                        // Picks any template from index 10 onward; the first ten entries are never
                        // chosen here.
                        CCritterTemplate t = Globe.gEntMan.gCritterTemplateHolder.CritterTemplates.ElementAt(Globe.gRandy.Next(10, Globe.gEntMan.gCritterTemplateHolder.CritterTemplates.Count));
                        // The level range is the player critter's level plus or minus gCurrentMap
                        // / 10 × 3, using integer division. Map 25 gives plus or minus 6, and any
                        // map below 10 gives a zero-width range at the player's level.
                        int l = Globe.gRandy.Next(Globe.gSaveData.Critter.Level - Globe.gCurrentMap / 10 * 3, Globe.gSaveData.Critter.Level + Globe.gCurrentMap / 10 * 3);
                        CCritter wildcrit = new CCritter(t, l);
                        Game1.WildFight = new CWildFight(wildcrit);
                        // The fight object is stored before the splash that moves to the WildFight
                        // scene; the flags and timer are then cleared so later frames do not build
                        // another fight.
                        Globe.gSplashScreen.SetSplashScreen(Globe.Scene.WildFight, TimeSpan.FromSeconds(0), true, "");
                        m_CoolDownTimer = TimeSpan.Zero;
                        m_ReadyToFight = false;
                        m_Fight = false;
                    }
                }
            }

            while (Messanger.kMessanger.FetchMessage(GetUID(), ref m_Msg))
            {
                switch (m_Msg.eType)
                {
                    case EMessageType.Msg_Interact:
                        if (Globe.gPlayer.GetCanFight())
                        {
                            Vector2 t = Globe.gPlayer.GetPosition();
                            // t ends up as the patch's own position rounded to the grid, because
                            // both axes of the player position are overwritten; with a grid of 32,
                            // X 65 becomes 64. The check below passes only when GetPosition()
                            // equals that value.
                            t.X = ((int)Math.Round(m_Position.X / Globe.gGridSize)) * Globe.gGridSize;
                            t.Y = ((int)Math.Round(m_Position.Y / Globe.gGridSize)) * Globe.gGridSize;

                            if (Active && !m_Fight && t == GetPosition() && Globe.gRandy.Next(0, 100) > 70)
                            {
                                // With no critter, or with a fainted one below, the player is hit
                                // instead and the patch goes inactive for its cooldown.
                                if (Globe.gSaveData.Critter == null)
                                {
                                    m_Msg.sData = "A Wild Critter appeard!\nAnd eat you";
                                    m_Msg.eType = EMessageType.Msg_Hit;
                                    Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
                                    Globe.gSoundManager.PlaySound(Globe.Sounds.cut_grunt2.ToString());
                                    Active = false;
                                }
                                else
                                {
                                    if (Globe.gSaveData.Critter.CurrentHealth <= 0)
                                    {
                                        m_Msg.sData = Globe.gSaveData.Critter.Name + " is un able to fight\nWild critter eats you!";
                                        m_Msg.eType = EMessageType.Msg_Hit;
                                        Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
                                        Globe.gSoundManager.PlaySound(Globe.Sounds.cut_grunt2.ToString());
                                        Active = false;
                                    }
                                    else
                                    {
                                        m_Msg.sData = "A Wild Critter appeard!";
                                        Globe.gWaiting = true;
                                        m_Fight = true;

                                        if (Globe.gRandy.Next(0, 2) % 2 == 0)
                                        {
                                            Globe.gSoundManager.PlaySong(Globe.Sounds.battle2ccby3.ToString());
                                        }
                                        else
                                        {
                                            Globe.gSoundManager.PlaySong(Globe.Sounds.battleccby3.ToString());
                                        }
                                    }
                                }
                                // Both outcomes post m_Msg to chat and then send it to the player
                                // retyped as Msg_Stuck.
                                Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                                m_Msg.eType = EMessageType.Msg_Stuck;
                                Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
                            }
                            else if (Active && !Globe.gWaiting && !m_Fight)
                            {
                                // A failed roll or position check puts an active, idle patch on
                                // its 50-second cooldown.
                                Active = false;
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
            return true;
        }
    }
}
