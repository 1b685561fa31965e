/*
 * Shows a screen where the player puts a newly offered attack into one of the critter's four
 * attack slots. Update reads the left stick and D-pad to move a cursor over a two-by-two grid,
 * swaps attacks on A, and returns to the main game on B. The slot index is m_Selected (column 0 or
 * 1) plus m_Layer (row offset 0 or 2). Draw shows the critter, the grid of current attack names
 * with the chosen one in yellow, the attack on offer, and a background. Update must run once per
 * frame because it keeps the last gamepad state to spot fresh button presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace norviNix
{
    public class CNewSkillScene
    {
        CCritter m_Critter;
        Attack m_AttackToLearn;
        /// <summary>
        /// Cursor column, held at 0 or 1; for example column 1 with m_Layer 2 picks slot 3.
        /// </summary>
        int m_Selected = 0;
        /// <summary>
        /// Row offset, 0 for the top row (slots 0 and 1) and 2 for the bottom row (slots 2 and 3).
        /// </summary>
        int m_Layer = 0;

        GamePadState m_LastGamePadState;
        GamePadState m_CurrentState;
        Vector2 m_MoveControl;
        /// <summary>
        /// Counts down the stick repeat delay; it starts at zero, so the first stick push moves the
        /// cursor at once.
        /// </summary>
        TimeSpan m_MenuTick;
        TimeSpan m_MenuDelay = TimeSpan.FromSeconds(0.5f);
        Texture2D m_AttackSwapBG;

        /// <summary>
        /// Horizontal gap between the two columns, scaled by the screen ratio.
        /// </summary>
        float ofSet = 300 / Globe.gRatio;
        float m_TextScale = 1.3f / Globe.gRatio;

        //Constructor
        public CNewSkillScene(CCritter critter, Attack attack)
        {
            m_Critter = critter;
            m_AttackToLearn = attack;

            m_AttackSwapBG = Globe.gContentManager.Load<Texture2D>("Backgrounds/AttackSwap");
        }

        public void Update(GameTime UpdateTime)
        {
            m_MoveControl = GamePad.GetState(Globe.gControllingPlayer).ThumbSticks.Left;
            m_CurrentState = GamePad.GetState(Globe.gControllingPlayer);

            m_MenuTick -= UpdateTime.ElapsedGameTime;

            // Because && binds tighter than ||, the tick only gates the stick; a fresh D-pad press
            // (pressed now, released last frame) moves the cursor at any time. Both paths restart
            // the half-second delay.
            if (m_MoveControl.X > 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Right == ButtonState.Pressed && m_LastGamePadState.DPad.Right == ButtonState.Released)
            {
                if (m_Selected < 1)
                {
                    m_Selected++;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            if (m_MoveControl.Y < 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Down == ButtonState.Pressed && m_LastGamePadState.DPad.Down == ButtonState.Released)
            {
                // Only moves from the top row; adding 2 keeps m_Layer at 0 or 2.
                if (m_Layer < 2)
                {
                    m_Layer += 2;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            if (m_MoveControl.X < 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Left == ButtonState.Pressed && m_LastGamePadState.DPad.Left == ButtonState.Released)
            {
                if (m_Selected > 0)
                {
                    m_Selected--;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            // Stick Y is positive when pushed up, so this mirrors the down case above.
            if (m_MoveControl.Y > 0 && m_MenuTick <= TimeSpan.Zero || GamePad.GetState(Globe.gControllingPlayer).DPad.Up == ButtonState.Pressed && m_LastGamePadState.DPad.Up == ButtonState.Released)
            {
                if (m_Layer > 0)
                {
                    m_Layer -= 2;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }

            // Puts the offered attack into the chosen slot and keeps the displaced one on offer,
            // so pressing A again on the same slot swaps them back.
            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.A == ButtonState.Pressed && m_LastGamePadState.Buttons.A == ButtonState.Released)
            {
                Attack temp;
                temp = m_Critter.CurrentAttacks[m_Selected + m_Layer];
                m_Critter.CurrentAttacks[m_Selected + m_Layer] = m_AttackToLearn;
                m_AttackToLearn = temp;
            }

            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                Globe.gSoundManager.PlaySound(Globe.Sounds.PlaceTower.ToString());
                Globe.gSplashScreen.SetSplashScreen(Globe.Scene.MainGame, TimeSpan.FromSeconds(0.1f), true, "");               
            }

            // Has to stay last so the next frame's press checks compare against this frame's
            // buttons.
            m_LastGamePadState = m_CurrentState;
        }

        private void DrawCritterAndHealth(SpriteBatch theSpriteBatch)
        {
            theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(m_Critter.Name), Globe.TopLeft, null, Microsoft.Xna.Framework.Color.Wheat, 0f, new Vector2(0f, 0f), new Vector2(2f, 2f), SpriteEffects.FlipHorizontally, 0.2f);
        }

        private void DrawAttack(SpriteBatch theSpriteBatch)
        {
            // Needs at least four attacks, as the loop reads indexes 0 to 3.
            Attack[] attacks = m_Critter.CurrentAttacks;

            // Each pass draws one column: slot i on the top row and slot i + 2 below it, 75 units
            // lower scaled by the ratio.
            for (int i = 0; i < 2; i++)
            {

                if (i == m_Selected + m_Layer)
                {
                    theSpriteBatch.DrawString(Globe.gFont, attacks[i].AttackName, new Vector2(Globe.Center.X + (ofSet * i), Globe.Center.Y), Color.Yellow, 0f, new Vector2(0f, 0f), m_TextScale, SpriteEffects.None, 0.1f);
                }
                else
                {
                    theSpriteBatch.DrawString(Globe.gFont, attacks[i].AttackName, new Vector2(Globe.Center.X + (ofSet * i), Globe.Center.Y), Color.White, 0f, new Vector2(0f, 0f), m_TextScale, SpriteEffects.None, 0.1f);
                }

                if (i + 2 == m_Selected + m_Layer)
                {
                    theSpriteBatch.DrawString(Globe.gFont, attacks[i + 2].AttackName, new Vector2(Globe.Center.X + (ofSet * i), Globe.Center.Y + (75 / Globe.gRatio)), Color.Yellow, 0f, new Vector2(0f, 0f), m_TextScale, SpriteEffects.None, 0.1f);
                }
                else
                {
                    theSpriteBatch.DrawString(Globe.gFont, attacks[i + 2].AttackName, new Vector2(Globe.Center.X + (ofSet * i), Globe.Center.Y + (75 / Globe.gRatio)), Color.White, 0f, new Vector2(0f, 0f), m_TextScale, SpriteEffects.None, 0.1f);
                }
            }
        }

        private void DrawAttackToSwitch(SpriteBatch theSpriteBatch)
        {
            theSpriteBatch.DrawString(Globe.gFont, "  Swap: " + m_AttackToLearn.AttackName, new Vector2(Globe.Center.X, Globe.BottomLeft.Y), Color.White, 0f, new Vector2(0f, 0f), m_TextScale, SpriteEffects.None, 0.1f);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            DrawCritterAndHealth(theSpriteBatch);
            DrawAttack(theSpriteBatch);
            DrawAttackToSwitch(theSpriteBatch);
            // Drawn with layer depth 0 while the text uses 0.1 and the critter 0.2; which appears
            // on top depends on the sort mode the caller passes to Begin.
            theSpriteBatch.Draw(m_AttackSwapBG, new Vector2(Globe.gFocalPoint.X - (m_AttackSwapBG.Width / 2), Globe.gFocalPoint.Y - (m_AttackSwapBG.Height / 2)), Microsoft.Xna.Framework.Color.White);
        }
    }
}
