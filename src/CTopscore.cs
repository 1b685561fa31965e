/*
 * Shows the saved top scores as a coloured list over a background and loads them on demand. When B
 * is newly pressed, it returns to the main menu after a short transition.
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
    class CTopscore
    {
        private GamePadState m_LastGamePadState;

        private Texture2D m_HighScore;

        private Color[] m_Colours = new Color[10];

        public CTopscore()
        {
            // Each row gets a random colour with every channel from 25 to 254, because Next
            // excludes its upper bound.
            for (int i = 0; i < 10; ++i)
            {
                m_Colours[i] = new Color(Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255), Globe.gRandy.Next(25, 255));
            }

            m_HighScore = Globe.gContentManager.Load<Texture2D>("Backgrounds/CritterViewBG");
        }

        public void Update(GameTime UpdateTime)
        {
            // Scores are loaded here in Update, and Draw skips the list while the save data or its
            // TopScores is missing.
            if(Globe.gSaveData == null || Globe.gSaveData.TopScores == null)
            {
                Globe.LoadTopScore();
            }

            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed &&
                m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                Globe.gSoundManager.PlaySound(Globe.Sounds.PlaceTower.ToString());
                Globe.gSplashScreen.SetSplashScreen(Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2f), true, "");
            }

            // Kept for the next frame's press edge.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            if(Globe.gSaveData != null && Globe.gSaveData.TopScores != null)
            {
                int i = 0;
                foreach(string cur in Globe.gSaveData.TopScores)
                {
                    // Names and scores are paired by index with TopScoresInts. Rows start at 30%
                    // of the screen height and step by 30 divided by gRatio, so at ratio 1 the
                    // offsets are 0, 30, 60.
                    theSpriteBatch.DrawString(Globe.gFont, cur + " " + Globe.gSaveData.TopScoresInts[i], new Vector2(Globe.gScreenSize.X * 0.3f, Globe.gScreenSize.Y * 0.3f + (30 * i / Globe.gRatio)), m_Colours[i], 0, new Vector2(0, 0), 0.7f / Globe.gRatio, SpriteEffects.None, 0.1f);
                    ++i;
                }
            }

            // The background is centred on the focal point by subtracting half its width and
            // height.
            theSpriteBatch.Draw(m_HighScore, new Vector2(Globe.gFocalPoint.X - m_HighScore.Width / 2, Globe.gFocalPoint.Y - m_HighScore.Height / 2), Color.White);
        }
    }
}
