/*
 * Shows the high-score table of ten names and scores from Globe.gSaveData over a centred
 * background and one small ship per joined player. The constructor writes defaults into the save
 * data when either array is missing, then loads the background. Update handles new players and the
 * B press back to the main menu as the credits screen does. Draw renders the background, then the
 * ships, then the ten entries, each tilted slightly.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    class CHighscore
    {
        GamePadState m_LastGamePadState;
        Texture2D m_HighscoreBG;

        int m_ShipCount;
        CLittleShip[] m_Ships;

        Color[] m_Colours = new Color[10];
        /// <summary>
        /// Per-entry tilt in degrees, from -5 to 4 as Random.Next excludes its upper bound; Draw
        /// converts it to radians.
        /// </summary>
        float[] m_RandomRot = new float[10];

        public CHighscore()
        {
            m_ShipCount = Globe.gNextPlayer;
            m_Ships = new CLittleShip[Globe.gNextPlayer];

            for(int col = 0; col < Globe.gNextPlayer; col++)
            {
                m_Ships[col] = new CLittleShip(Globe.gControllingPlayer[col]);
            }

            for(int i = 0; i < 10; i++)
            {
                m_Colours[i] = new Color(Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255)); 
                m_RandomRot[i] = Globe.gRandy.Next(-5,5);
            }

            // Defaults are written only when no names array exists, so loaded names are kept; Draw
            // always reads indices 0 to 9.
            if(Globe.gSaveData.gNames == null)
            {
                Globe.gSaveData.gNames = new string[10];

                for(int i = 0; i < 10; i++)
                {
                    Globe.gSaveData.gNames[i] = "Unknown";
                }
                Globe.gSaveData.gNames[0] = "CodeWright";

            }

            // Scores are seeded separately from names, so a save holding names but no scores gets
            // ten zeros with 27 in first place.
            if(Globe.gSaveData.gScore == null)
            {
                Globe.gSaveData.gScore = new int[10];

                for(int i = 0; i < 10; i++)
                {
                    Globe.gSaveData.gScore[i] = 0 ;
                }

                Globe.gSaveData.gScore[0] = 27;
            }

            m_HighscoreBG = Globe.gContentManager.Load<Texture2D>("Backgrounds/HighscoreBG");

        }

        public void Update(GameTime UpdateTime)
        {
            // A newly joined player replaces the whole ship array, recreating every ship.
            if(Globe.gNextPlayer > m_ShipCount)
            {
                m_Ships = new CLittleShip[Globe.gNextPlayer];

                 for(int col = 0; col < Globe.gNextPlayer; col++)
                {
                    m_Ships[col] = new CLittleShip(Globe.gControllingPlayer[col]);
                }

                m_ShipCount = Globe.gNextPlayer;
            }

            // B must be down now and up last frame, so holding the button triggers the menu splash
            // only once.
            if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
                                
                Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2f), true, "Loading");
            }

            foreach(CLittleShip i in m_Ships)
            {
                i.Update(UpdateTime);
            }

            // Kept for the next frame's press edge.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer[0]);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // Centres the background on the first focal point by subtracting half its size, e.g.
            // an 800-wide texture at focal X 640 starts at X 240.
            theSpriteBatch.Draw(m_HighscoreBG, new Vector2(Globe.gFocalPoint[0].X - m_HighscoreBG.Width/2, Globe.gFocalPoint[0].Y - m_HighscoreBG.Height/2), Color.White);
            foreach(CLittleShip i in m_Ships)
            {
                i.Draw(theSpriteBatch);
            }

            for(int i = 0; i < 10; i ++)
            {
                // Each entry reads "name :score" with rows 50 units apart scaled by Globe.gRatio.
                // The origin X is half the name's character count, so the tilt pivots just right
                // of the text's left edge.
                theSpriteBatch.DrawString(Globe.gFont,  Globe.gSaveData.gNames[i] + " :" + Globe.gSaveData.gScore[i].ToString(),
                                                        new Vector2(Globe.gScreenSize.X * 0.3f, Globe.gScreenSize.Y * 0.2f + ((50 * i)/ Globe.gRatio)), 
                                                        m_Colours[i], MathHelper.ToRadians(m_RandomRot[i]), new Vector2(Globe.gSaveData.gNames[i].Length * 0.5f, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
            }
        }
      
    }
}
