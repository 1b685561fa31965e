/*
 * Gamepad-driven screen for the creature in Globe.gSaveData.Critter. Each frame Update counts two
 * timers down, then hands control to SelectOption (the bottom menu of Attacks, Stats and Leave) or
 * to SelectAttack (browsing attacks), according to m_CurrentOption. It stores the gamepad state
 * last, so the next frame can spot new presses. Draw shows the creature, the menu and the
 * background, then the attack grid, the chosen attack's details or the stats, depending on mode
 * and highlighted option. DrawCritterAttacks fills Attacks and m_AttacksCount, which SelectAttack,
 * DrawAttackDetails and the stats panel all read, so the grid has to have been drawn before those
 * give sensible results.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace norviNix
{
    class CCritterViewer
    {
        #region Variables
      
        /// <summary>
        /// Previous frame's state; a button counts as newly pressed when it is Pressed now and was
        /// Released here.
        /// </summary>
        private GamePadState m_LastGamePadState;
        /// <summary>
        /// Left thumbstick this frame; only the sign of X or Y is tested, so any tilt counts as a
        /// move.
        /// </summary>
        private Vector2 m_MoveControl;
        /// <summary>
        /// Countdown that throttles thumbstick moves: they act only once it reaches zero or below,
        /// and each move resets it to m_MenuDelay, so a held stick steps once every 0.3 s. D-pad
        /// presses skip this and rely on the press edge instead.
        /// </summary>
        private TimeSpan m_MenuTick;

        /// <summary>
        /// Static, so the instance initializer for m_WaitingTimer can read it; it is restored
        /// whenever attack mode is entered.
        /// </summary>
        static TimeSpan m_WaitingTimeReset = TimeSpan.FromSeconds(0.5f);
        /// <summary>
        /// Mode that Update dispatches on; it starts in the bottom menu.
        /// </summary>
        private eOptionSelected m_CurrentOption = eOptionSelected.Options;
        private string[] m_Options = new string[3];
        /// <summary>
        /// Index into m_Options, kept between 0 and 2 by SelectOption; it also picks the panel Draw
        /// shows.
        /// </summary>
        private int m_OptionSelected = 0;
        

        private Texture2D m_Background;
        
        private TimeSpan m_MenuDelay = TimeSpan.FromSeconds(0.3f);
        private TimeSpan m_WaitingTimer = m_WaitingTimeReset;
        
        /// <summary>
        /// Spacing scaled by Globe.gRatio; with a ratio of 1 it is 200 across and 75 down, the step
        /// between menu items and between attack grid cells.
        /// </summary>
        private Vector2 m_Ofset = new Vector2(200.0f / Globe.gRatio, 75.0f / Globe.gRatio);
        private float m_TextSize = 0.7f / Globe.gRatio;
        //Stats
        Attack[] Attacks = new Attack[4];
        /// <summary>
        /// Highlighted attack, between 0 and m_AttacksCount - 1; leaving attack mode keeps its
        /// value.
        /// </summary>
        int m_CurrentAttack = 0;
        /// <summary>
        /// Rebuilt every time DrawCritterAttacks runs.
        /// </summary>
        int m_AttacksCount = 0;

        #endregion Variables

        enum eOptionSelected
        {
            Options,
            Attacks,
            Stats,
            Leave
        }

        public CCritterViewer()
        {
            m_Options[0] ="Attacks";
            m_Options[1] ="Stats";
            m_Options[2] ="Leave";

            // The texture comes from the shared content manager in Globe.
            m_Background = Globe.gContentManager.Load<Texture2D>("Backgrounds/CritterViewBG");
        }

        private void SelectOption()
        {
            
            m_MoveControl = GamePad.GetState(Globe.gControllingPlayer).ThumbSticks.Left;
            
            // && binds tighter than ||, so this reads as (stick left and throttle expired) or
            // (d-pad left newly pressed).
            if (m_MoveControl.X < 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Left == ButtonState.Pressed && m_LastGamePadState.DPad.Left == ButtonState.Released)
            {
                // Clamped at the first item with no wrap-around; the throttle still resets at the
                // edge, so no sound plays there.
                if (m_OptionSelected > 0)
                {
                    m_OptionSelected--;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            if (m_MoveControl.X > 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Right == ButtonState.Pressed && m_LastGamePadState.DPad.Right == ButtonState.Released)
            {
                if (m_OptionSelected < m_Options.Length-1)
                {
                    m_OptionSelected++;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.Back == ButtonState.Pressed && m_LastGamePadState.Buttons.Back == ButtonState.Released)
            {
            }

            // On an XNA thumbstick negative Y is down, so stick down, d-pad down and A all confirm
            // the highlighted item.
            if (m_MoveControl.Y < 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Down == ButtonState.Pressed && m_LastGamePadState.DPad.Down == ButtonState.Released || GamePad.GetState(Globe.gControllingPlayer).Buttons.A == ButtonState.Pressed && m_LastGamePadState.Buttons.A == ButtonState.Released)
            {
                // Index 1 (Stats) has no case, so confirming it leaves the mode as it is; its
                // panel is already drawn whenever it is highlighted.
                switch (m_OptionSelected)
                {
                    case 0:
                        m_WaitingTimer = m_WaitingTimeReset;
                        m_CurrentOption = eOptionSelected.Attacks;
                        break;
                    // Leave changes the song and switches the scene back to the main game.
                    case 2:
                        Globe.gSoundManager.PlaySong(Globe.Sounds.theme1ccby3.ToString());
                        Globe.SetState(Globe.Scene.MainGame);
                        break;
                }
                
                // Resetting the throttle stops a held stick-down from confirming again in the same
                // 0.3 s.
                m_MenuTick = m_MenuDelay;
            }
        }

        /// <summary>
        /// Same movement scheme as SelectOption, but over the packed attack list; B goes back to
        /// the menu.
        /// </summary>
        private void SelectAttack()
        {
            m_MoveControl = GamePad.GetState(Globe.gControllingPlayer).ThumbSticks.Left;

            if (m_MoveControl.X < 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Left == ButtonState.Pressed && m_LastGamePadState.DPad.Left == ButtonState.Released)
            {
                if (m_CurrentAttack > 0)
                {
                    m_CurrentAttack--;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            if (m_MoveControl.X > 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Right == ButtonState.Pressed && m_LastGamePadState.DPad.Right == ButtonState.Released)
            {
                // With no attacks, m_AttacksCount - 1 is -1, so right never moves and the index
                // stays 0.
                if (m_CurrentAttack < m_AttacksCount - 1)
                {
                    m_CurrentAttack++;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            // Compares against the state Update stores each frame, so a held B counts once.
            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                m_CurrentOption = eOptionSelected.Options;
            }
        }

        public void Update(GameTime UpdateTime)
        {
            // Both timers can go below zero; only their sign is checked, so the overshoot does no
            // harm.
            m_MenuTick = m_MenuTick - UpdateTime.ElapsedGameTime;
            m_WaitingTimer = m_WaitingTimer - UpdateTime.ElapsedGameTime;

            switch (m_CurrentOption)
            {
                case eOptionSelected.Options:
                    SelectOption();
                    break;
                case eOptionSelected.Attacks:
                    SelectAttack();
                    break;
                case eOptionSelected.Stats:
                    break;
                case eOptionSelected.Leave:
                    Globe.SetState(Globe.Scene.MainGame);
                    break;
            }

            // Read after the handlers so that, during them, m_LastGamePadState still holds the
            // previous frame's buttons.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer);
           
        }

        /// <summary>
        /// Name and sprite use normal colours while health is above zero and turn red at zero or
        /// below.
        /// </summary>
        private void DrawCritterSelection(SpriteBatch theSpriteBatch)
        {
            CCritter Critter = Globe.gSaveData.Critter;
            if (Critter.CurrentHealth > 0)
            {
                theSpriteBatch.DrawString(Globe.gFont, Critter.Name, 
                                          new Vector2(Globe.TopRight.X, Globe.gScreenSize.Y * 0.3f/Globe.gRatio), Color.Yellow, 0.0f,
                                          new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
            }
            else
            {
                theSpriteBatch.DrawString(Globe.gFont, Critter.Name,
                                          new Vector2(Globe.TopRight.X, Globe.gScreenSize.Y * 0.3f/Globe.gRatio), Color.Red, 0.0f,
                                          new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
            }

            if (Critter.CurrentHealth > 0)
            { 
                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(Critter.Name),
                                    new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30.0f/Globe.gRatio), null, Color.Wheat, 
                                    0.0f, new Vector2(0.0f, 0.0f), 
                                    new Vector2(2.0f / Globe.gRatio, 2.0f / Globe.gRatio), SpriteEffects.None, 0.2f );
            }
            else
            { 
                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(Critter.Name),
                                    new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30.0f/Globe.gRatio), null, Color.Red, 
                                    0.0f, new Vector2(0.0f, 0.0f), 
                                    new Vector2(2.0f / Globe.gRatio, 2.0f / Globe.gRatio), SpriteEffects.None, 0.2f );
            }
        }

        /// <summary>
        /// Draws only for slot 0: the sprite at twice size (scaled by gRatio), 30 units below the
        /// top-left corner, with "Name Level" above it; a null creature draws nothing.
        /// </summary>
        private void DrawCritterDetails(SpriteBatch theSpriteBatch, CCritter critter, int i)
        {
            if (critter != null)
            {
                string Details = critter.Name + " " + critter.Level;
                
                if (i == 0)
                {
                    theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(critter.Name),
                                         new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30.0f/Globe.gRatio), null, Color.Wheat, 
                                         0.0f, new Vector2(0.0f, 0.0f), 
                                         new Vector2(2.0f / Globe.gRatio, 2.0f / Globe.gRatio), SpriteEffects.None, 0.2f );
                    
                    theSpriteBatch.DrawString(Globe.gFont, Details,
                                             new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y), Color.Green, 0.0f,
                                             new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
                }
            }
        }

        /// <summary>
        /// Each item's x is BottomLeft.X + m_Ofset.X * index + text length; at ratio 1, "Stats" at
        /// index 1 sits 200 + 5 = 205 to the right.
        /// </summary>
        private void DrawOptions(SpriteBatch theSpriteBatch)
        {
            int DrawCounter = 0;

            foreach (string s in m_Options)
            {
                if(DrawCounter == m_OptionSelected)
                {
                    theSpriteBatch.DrawString(Globe.gFont, s,
                                             new Vector2(Globe.BottomLeft.X + (m_Ofset.X * DrawCounter  + s.Length), Globe.BottomLeft.Y), Color.Yellow, 0.0f,
                                             new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
                }
                else
                    theSpriteBatch.DrawString(Globe.gFont, s,
                                             new Vector2(Globe.BottomLeft.X + (m_Ofset.X * DrawCounter + s.Length), Globe.BottomLeft.Y), Color.White, 0.0f,
                                             new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);

                DrawCounter++;
            }
        }

        /// <summary>
        /// Packs the creature's attacks into Attacks, then lays them out in a 2x2 grid from the
        /// screen centre.
        /// </summary>
        private void DrawCritterAttacks(SpriteBatch theSpriteBatch)
        {
            int index = 0;
            // Reset on every call, so an attack removed from the creature drops out of the count
            // on the next draw.
            m_AttacksCount = 0;
            foreach (Attack att in Globe.gSaveData.Critter.CurrentAttacks)
            {
                if (att != null)
                {
                    // index counts the attacks only, so a null slot leaves no gap. This relies on
                    // CurrentAttacks having no more than four entries.
                    Attacks[index] = att;
                    m_AttacksCount++;
                    index++;
                }
            }

            for (int i = 0; i < m_AttacksCount; i++)
            {

                // At ratio 1 the offsets come out as i=0 (0,75), i=1 (200,75), i=2 (0,150), i=3
                // (200,150): the first two use row one, the next two are shifted left by two
                // columns and use row two.
                Vector2 pos = m_Ofset;
                if (i > 1)
                {
                    pos.X = pos.X * (i - 2);
                    pos.Y = pos.Y * 2;
                }
                else
                {
                    pos.X = pos.X * i;
                }

                theSpriteBatch.DrawString(Globe.gFont, Attacks[i].AttackName,
                                          new Vector2(Globe.Center.X + pos.X,Globe.Center.Y+ pos.Y), Color.Yellow, 0.0f,
                                          new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
            }
        }

        /// <summary>
        /// Reads the entry at m_CurrentAttack in the packed list. Damage is rounded to a whole
        /// number by the "0" format; the other values use their default text.
        /// </summary>
        private void DrawAttackDetails(SpriteBatch theSpriteBatch)
        {
            String Text = Attacks[m_CurrentAttack].AttackName + "\nDmg: " + Attacks[m_CurrentAttack].AttackDMG.ToString("0") + "\nAcc: " + Attacks[m_CurrentAttack].AttackHitChance
                        + "\nSpeed: " + Attacks[m_CurrentAttack].AttackSpeed + "\nType: " + Attacks[m_CurrentAttack].AttackType
                        + "\nExtra: " + Attacks[m_CurrentAttack].AttackExtraType;

            theSpriteBatch.DrawString(Globe.gFont, Text,
                                     new Vector2(Globe.Center.X + (m_Ofset.X + Attacks[m_CurrentAttack].AttackName.Length), Globe.Center.Y+ m_Ofset.Y), Color.Yellow, 0.0f,
                                     new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
        }

        /// <summary>
        /// Multi-line stats text built from the creature's getters, with current health and XP
        /// shown over their maximums.
        /// </summary>
        private void DrawCritterDetails(SpriteBatch theSpriteBatch)
        {
            String Text = "Health: " + Globe.gSaveData.Critter.CurrentHealth + " / " + Globe.gSaveData.Critter.GetMaxHealth() +
                          "\nDef: " + Globe.gSaveData.Critter.GetMaxDefence() + "\nSP Def: " + Globe.gSaveData.Critter.GetSPMaxDefence()
                        + "\nSpeed: " + Globe.gSaveData.Critter.GetMaxSpeed() + "\nState: " + Globe.gSaveData.Critter.GetExtraState()
                        + "\nEXP: " + Globe.gSaveData.Critter.CurrentXP + " / " + Globe.gSaveData.Critter.XPTillNextLevel();

            // Positioned using the selected attack's name length, so it also reads
            // Attacks[m_CurrentAttack], filled earlier by DrawCritterAttacks.
            theSpriteBatch.DrawString(Globe.gFont, Text,
                                     new Vector2(Globe.Center.X + (m_Ofset.X + Attacks[m_CurrentAttack].AttackName.Length), Globe.Center.Y+ m_Ofset.Y), Color.Yellow, 0.0f,
                                     new Vector2(0.0f,0.0f), m_TextSize, SpriteEffects.None,0.1f);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // Slot 0 always draws, so the creature sprite and its name line are on screen in every
            // mode.
            DrawCritterDetails(theSpriteBatch, Globe.gSaveData.Critter, 0);

            DrawOptions(theSpriteBatch);

            // Centred on the focal point by subtracting half the texture's width and height.
            theSpriteBatch.Draw(m_Background, new Vector2(Globe.gFocalPoint.X - m_Background.Width / 2, Globe.gFocalPoint.Y - m_Background.Height / 2), Color.White);

            eOptionSelected Options = m_CurrentOption;

            switch (Options)
            {
                case eOptionSelected.Options:

                    break;
                case eOptionSelected.Attacks:
                    if (Globe.gSaveData.Critter != null)
                    { DrawAttackDetails(theSpriteBatch); }
                    break;
                case eOptionSelected.Stats:
                    break;
                case eOptionSelected.Leave:
                    break;
            }

            switch(m_OptionSelected)
            {
                case 0:     //ATTACKS
                    // The grid is hidden in attack mode so that the selected attack's details take
                    // its place.
                    if (Globe.gSaveData.Critter != null && m_CurrentOption != eOptionSelected.Attacks)
                    {   DrawCritterAttacks(theSpriteBatch); }

                    break;
                case 1:      //STATS
                    // Stats appear as soon as the option is highlighted; no confirm is needed.
                    if (Globe.gSaveData.Critter != null)
                    {   DrawCritterDetails(theSpriteBatch);      }
                    break;
                case 2:      
                    break;
            }
        }
    }
}
