/*
 * Game-over screen. When it is built, it picks a random text colour and loads its background. Draw
 * shows the player's name and score, plus the creature's name and level. A new B press merges
 * HighScore into the saved top-score table, plays a sound, resets the current map, saves and hands
 * off to a splash screen leading to the main menu.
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
    class CGameOver
    {
        #region Variables
            private GamePadState m_LastGamePadState;
            private Texture2D m_GameOverBG;

            /// <summary>
            /// Ten colours, each channel from 25 to 254 because Next's upper bound is exclusive.
            /// </summary>
            private Color[] m_Colours = new Color[10];
            private int m_RandyColour = 0;
        #endregion

        public CGameOver()
        {
            for (int i = 0; i < 10; i++)
            {
                m_Colours[i] = new Color(Globe.gRandy.Next(25,255),Globe.gRandy.Next(25,255),Globe.gRandy.Next(25,255));
            }
            // Next(0,9) returns 0 to 8.
            m_RandyColour = Globe.gRandy.Next(0,9);
            m_GameOverBG = Globe.gContentManager.Load<Texture2D>("Backgrounds/GameOver");
        }

        public void Update(GameTime UpdateTime)
        {
            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                // Loads the table if either the name list or the score list is missing.
                if(Globe.gSaveData.TopScores == null || Globe.gSaveData.TopScoresInts == null)
                {    Globe.LoadTopScore();    }

                // The score goes in above the first entry it ties or beats and then stops; that
                // entry and the ones below move down one, and the last drops off.
                for (int i = 0; i < Globe.gSaveData.TopScoresInts.Count; i++ )
                {
                    if(Globe.gSaveData.TopScoresInts[i] <= Globe.gSaveData.HighScore)
                    {
                        Globe.gSaveData.TopScoresInts.Insert(i, (int) Globe.gSaveData.HighScore);
                        // Dropping the last entry keeps the table the same length: scores 500,
                        // 300, 100 with HighScore 300 become 500, 300, 300, 100, then 500, 300,
                        // 300.
                        Globe.gSaveData.TopScoresInts.RemoveAt(Globe.gSaveData.TopScoresInts.Count - 1);
                        Globe.gSaveData.TopScores.Insert(i, "Player");
                        Globe.gSaveData.TopScores.RemoveAt(Globe.gSaveData.TopScores.Count - 1);

                        // If reading the gamertag throws, the entry is named "Player".
                        try
                        { Globe.gSaveData.TopScores[i] = Globe.gGamer.Gamertag; }
                        catch { Globe.gSaveData.TopScores[i] = "Player"; }
                        break;
                    }
                }

                Globe.gSoundManager.PlaySound(Globe.Sounds.PlaceTower.ToString());

                Globe.gCurrentMap = -1;

                // Saved before the scene change, so the updated table is stored.
                Globe.DoSave();

                Globe.gSplashScreen.SetSplashScreen(Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2f), true, "");
            }

            // Kept for the next frame's press edge.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            String Score = "You can get a better score than that\n";
            try
            { Score = Globe.gGamer.Gamertag + ": Score " + Globe.gSaveData.HighScore + "\n"; }
            catch { Score = "Player Score: " + Globe.gSaveData.HighScore + "\n"; }

            if(Globe.gSaveData.Critter != null)
            {
                Score += Globe.gSaveData.Critter.Name + " Lv: " + Globe.gSaveData.Critter.Level;
            }
            else
            { Score += "No Critter"; }

            theSpriteBatch.Draw(m_GameOverBG, new Vector2(Globe.gFocalPoint.X - m_GameOverBG.Width / 2, Globe.gFocalPoint.Y - m_GameOverBG.Height / 2), Color.White);

            theSpriteBatch.DrawString(Globe.gFont, Score,
                                     new Vector2(Globe.gScreenSize.X * 0.3f, Globe.gScreenSize.Y * 0.3f), m_Colours[m_RandyColour], 0.0f,
                                     new Vector2(0.0f,0.0f), 0.7f/Globe.gRatio, SpriteEffects.None,0.1f);
        }
    }
}
