/*
 * Runs the evolution scene for the player's critter. For five seconds it flickers between the old
 * and evolved sprites, then applies the evolution and shows the new stats until A or B is pressed
 * to return to the main game. The constructor starts the scene by playing a sound, posting a chat
 * line, building the evolved template from EvolvesIntoIndex and pausing the music, which is
 * resumed on leaving. Update drives the timers and the single evolution step. Draw picks the
 * sprite from m_DrawWho and adds the stats only once m_Evolved is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
    public class CEvolve
    {
        /// <summary>
        /// Length of the flicker phase; the evolution is applied once m_EvolveTick reaches it.
        /// </summary>
        static TimeSpan kEvolveTime = TimeSpan.FromSeconds(5);
        GamePadState m_LastGamePadState;
        TimeSpan m_EvolveTick = TimeSpan.Zero;
        CCritterTemplate m_EvolvedTemplate = null;
        Texture2D m_CreditBG;
        int m_DrawWho = 0;
        TimeSpan m_DrawWhoTick = TimeSpan.Zero;
        Color[] m_Colours = new Color[10];
        bool m_Evolved = false;
        /// <summary>
        /// Both sizes read gRatio once, when the object is built.
        /// </summary>
        Vector2 m_Ofset = new Vector2(200 / Globe.gRatio, 75 / Globe.gRatio);
        float m_TextSize = 0.7f / Globe.gRatio;

        public CEvolve()
        {
            Globe.gSoundManager.PlaySound(Globe.Sounds.levelUp.ToString());
            SMessage msg = new SMessage();
            msg.sData = "WHAT!?!? " + Globe.gSaveData.Critter.Name + " Is evlolving\nDum dum Dum dum";
            Messanger.kMessanger.SendMessage(Globe.gChatUID, msg);
            m_CreditBG = Globe.gContentManager.Load<Texture2D>("Backgrounds/CritterViewBG");
            m_EvolvedTemplate = Globe.gEntMan.CreateCrittermonTemplate(Globe.gSaveData.Critter.Template.EvolvesIntoIndex);
            m_DrawWhoTick = TimeSpan.Zero;
            MediaPlayer.Pause();
        }

        public void Update(GameTime UpdateTime)
        {
            m_DrawWhoTick += UpdateTime.ElapsedGameTime;
            // The sprite flips every 0.3 s, so at 60 frames a second it swaps about every 18
            // frames, roughly 16 times over the 5 s. After that, m_DrawWho stays 0, which shows
            // the evolved sprite.
            if(m_EvolveTick <= kEvolveTime)
            {
                if (m_DrawWhoTick >= TimeSpan.FromSeconds(0.3f))
                {
                    if (m_DrawWho == 0)
                    {
                        m_DrawWho = 1;
                    }
                    else
                    {
                        m_DrawWho = 0;
                    }
                    m_DrawWhoTick = TimeSpan.Zero;
                }
            }
            else
            {
                m_DrawWho = 0;
            }

            m_EvolveTick += UpdateTime.ElapsedGameTime;
            // m_Evolved makes this block run once only, even though m_EvolveTick keeps growing.
            if(m_EvolveTick >= kEvolveTime && m_Evolved == false)
            {
                SMessage msg = new SMessage();
                // The text is built before Evolve() is called, so it reads the critter's name as
                // it stands before the change.
                msg.sData = Globe.gSaveData.Critter.Name + " Evolved into\n" + m_EvolvedTemplate.Name;
                Messanger.kMessanger.SendMessage(Globe.gChatUID, msg);
                Globe.gSaveData.Critter.Evolve();
                m_Evolved = true;
            }

            if (m_Evolved == true)
            {
                // Only a fresh press of B or A counts, judged against the state saved at the end
                // of the previous Update. The exit check also waits for m_Evolved.
                if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed &&
                    m_LastGamePadState.Buttons.B == ButtonState.Released ||
                    GamePad.GetState(Globe.gControllingPlayer).Buttons.A == ButtonState.Pressed &&
                    m_LastGamePadState.Buttons.A == ButtonState.Released)
                {
                    MediaPlayer.Resume();
                    Globe.gSplashScreen.SetSplashScreen(Globe.Scene.MainGame, TimeSpan.Zero, true, "");
                }
            }

            // Kept every frame, so a button held while the evolution runs is no fresh press.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer);
        }

        void DrawCritterDetails(SpriteBatch theSpriteBatch)
        {
            string text;
            text = "Health: " + Globe.gSaveData.Critter.CurrentHealth + " / " + Globe.gSaveData.Critter.GetMaxHealth() +
            "\nDef: " + Globe.gSaveData.Critter.GetMaxDefence() +
            "\nSP Def: " + Globe.gSaveData.Critter.GetSPMaxDefence() +
            "\nSpeed: " + Globe.gSaveData.Critter.GetMaxSpeed() +
            "\nState: " + Globe.gSaveData.Critter.GetExtraState() +
            "\nEXP: " + Globe.gSaveData.Critter.CurrentXP + " / " + Globe.gSaveData.Critter.XPTillNextLevel();

            theSpriteBatch.DrawString(Globe.gFont, text, new Vector2(Globe.Center.X + m_Ofset.X, Globe.Center.Y + m_Ofset.Y), Color.Yellow, 0, new Vector2(0, 0), m_TextSize, SpriteEffects.None, 0.1f);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // Next(0, 9) returns 0 to 8, so index 9 of m_Colours is never chosen.
            theSpriteBatch.DrawString(Globe.gFont, "Test", Globe.Center, m_Colours[Globe.gRandy.Next(0, 9)], 0, new Vector2(0, 0), 0.7f / Globe.gRatio, SpriteEffects.None, 0.1f);

            // 0 shows the evolved template's texture and 1 the current critter's, both centred on
            // their grid cell at double size.
            if (m_DrawWho == 0)
            {
                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(m_EvolvedTemplate.Name), Globe.Center, null, Color.White, 0, new Vector2((int)Globe.gGridSize / 2, (int)Globe.gGridSize / 2), 2f, SpriteEffects.None, 0.1f);
            }
            else
            {
                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(Globe.gSaveData.Critter.Name), Globe.Center, null, Color.White, 0, new Vector2((int)Globe.gGridSize / 2, (int)Globe.gGridSize / 2), 2f, SpriteEffects.None, 0.1f);
            }

            if(m_Evolved == true)
            {
                DrawCritterDetails(theSpriteBatch);
            }

            theSpriteBatch.Draw(m_CreditBG, new Vector2(Globe.gFocalPoint.X - m_CreditBG.Width / 2, Globe.gFocalPoint.Y - m_CreditBG.Height / 2), Color.White);
        }
    }
}
