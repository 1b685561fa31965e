/*
 * Shows a browsable page for seven zombie kinds, each a 30 by 30 pixel cell cut from the
 * Enemies/Zombies sheet plus a description read from a text file under Game1.fullPath +
 * "/TextFiles/". The constructor loads the sheet and sets the kind to 0. The first Update finds
 * m_ZombieDetails null and calls LoadDetails, and only later Update calls read input. The shoulder
 * buttons cycle m_ZombieType through 0 to 6, and outside trial mode the D-pad cycles the shared
 * Globe.gEnemyType through 0 to 4, which BaseTemplate also reads for its texture offsets. B saves
 * through Globe.DoSave and returns to the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;
using System.IO; // for reading files


namespace norviNix
{
    class CZombieDetails
    {
       /// <summary>
       /// Holds the pad state from the previous Update that handled input; unlike the tower cards,
       /// it is saved only once the texts are loaded.
       /// </summary>
       GamePadState m_LastGamePadState;
       /// <summary>
       /// Serves as both the sprite-sheet column and the index into m_ZombieDetails; Update keeps
       /// it within 0 to 6.
       /// </summary>
       int m_ZombieType;
       Texture2D m_Zombies;
       /// <summary>
       /// Seven texts, in this order: Basic, Fast, Big, Slow, LowResistance, MedResistance and
       /// HighResistance.
       /// </summary>
       List<string> m_ZombieDetails;
       Rectangle m_SpriteRec;

        /// <summary>
        /// Builds a new list on each call, so a second call reloads the texts instead of appending
        /// to them.
        /// </summary>
        public void LoadDetails()
       {
            m_ZombieDetails  = new List<string>();
            string sFileLevelPath = Game1.fullPath + @"/TextFiles/";
            // this is where i am going to load the text
            string sTempTxtHold = " ";
            // As with the tower cards, a failed read sets the global exception flag and puts its
            // error message in that entry's place, so the later texts keep their places.
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Basic.txt");
                // Each line gets a trailing newline, so a file with lines "A" and "B" gives
                // "A\nB\n".
                sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

             try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Fast.txt");
                sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

              try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Big.txt");
                // Starts from a single space instead of an empty string, so the Big text begins
                // with one space; the MedResistance.txt block below does the same.
                sTempTxtHold = " ";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

               try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Slow.txt");
                sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

                try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "LowResistance.txt");
                sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

                    try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "MedResistance.txt");
                sTempTxtHold = " ";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }

                    // This is the seventh and last text, index 6, the highest value m_ZombieType
                    // reaches.
                    try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "HighResistance.txt");
                sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_ZombieDetails.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_ZombieDetails.Add(ex.Message);
            }
       }
        
        /// <summary>
        /// Loads the sprite sheet at construction, while the texts wait for the first Update; the
        /// selected kind starts at the first column.
        /// </summary>
        public CZombieDetails()
        {
            m_ZombieType = 0;
            m_Zombies = Globe.gContentManager.Load<Texture2D>("Enemies/Zombies");
        }

        public void Update(GameTime UpdateTime)
        {
            // The call that loads the texts reads no input and leaves m_LastGamePadState
            // unchanged, so input handling starts on the next call.
            if (m_ZombieDetails == null)
            {
                LoadDetails();
            }
            else 
            {
                // The save call runs before the scene change is requested from the splash screen.
                if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
                {
                    Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                    Globe.DoSave();
                    Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2), true, "Loading");
                }

                if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.LeftShoulder == ButtonState.Pressed && m_LastGamePadState.Buttons.LeftShoulder == ButtonState.Released)
                {
                    Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);

                    // The left shoulder steps back one kind and wraps 0 to 6.
                    if (m_ZombieType > 0)
                        m_ZombieType--;
                    else
                        m_ZombieType = 6;
                }

                // While Guide.IsTrialMode is true, the D-pad is ignored and the row stays as it
                // is.
                if (!Guide.IsTrialMode)
                {
                     if (GamePad.GetState(Globe.gControllingPlayer[0]).DPad.Up == ButtonState.Pressed && m_LastGamePadState.DPad.Up == ButtonState.Released)
                     {
                         // Up steps the shared row forward through 0 to 4 and wraps 4 back to 0.
                         // Because Globe.gEnemyType is global, this also sets the row that
                         // BaseTemplate writes into its texture offsets the next time one is
                         // constructed.
                         if (Globe.gEnemyType < 4)
                         {
                             Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                             Globe.gEnemyType++;
                         }
                         else
                         {
                             Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                             Globe.gEnemyType = 0;
                         }
                     }
                }

                if (!Guide.IsTrialMode)
                {
                    if (GamePad.GetState(Globe.gControllingPlayer[0]).DPad.Down == ButtonState.Pressed && m_LastGamePadState.DPad.Down == ButtonState.Released)
                    {
                        // Down wraps the other way: 0 becomes 4, and 3 becomes 2.
                        if (Globe.gEnemyType > 0)
                        {
                            Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                            Globe.gEnemyType--;
                        }
                        else
                        {
                            Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                            Globe.gEnemyType = 4;
                        }
                    }
                }

                if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.RightShoulder == ButtonState.Pressed && m_LastGamePadState.Buttons.RightShoulder == ButtonState.Released)
                {
                    Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);

                    // The right shoulder steps forward and wraps 6 to 0; 6 is the last index of
                    // the seven texts.
                    if (m_ZombieType < 6)
                        m_ZombieType++;
                    else
                        m_ZombieType = 0;
                }


                // Saved only inside the loaded branch, after every check, so each press acts once.
                m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer[0]);
            }
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            if (m_ZombieDetails != null)
            {
                // The column comes from the kind and the row from the shared skin value, 30 pixels
                // each: kind 2 with gEnemyType 1 cuts Rectangle(60, 30, 30, 30).
                m_SpriteRec = new Rectangle(m_ZombieType * 30, Globe.gEnemyType * 30, 30, 30);
                // The cell is placed at 20% and 30% of the screen size divided by gRatio and
                // scaled by 5 / gRatio, so a 30-pixel cell shows 150 pixels wide when gRatio is 1.
                theSpriteBatch.Draw(m_Zombies, new Vector2(((Globe.gScreenSize.X * 0.2f) / Globe.gRatio), (Globe.gScreenSize.Y * 0.3f) / Globe.gRatio), m_SpriteRec, Color.White, 0, new Vector2(0, 0), 5 / Globe.gRatio, SpriteEffects.None, 0.1f);
                // This needs seven texts, one for each type, a failed read's included.
                string sTempView = m_ZombieDetails[m_ZombieType];
                // The hint is added to a new string on each frame; strings are immutable, so the
                // text stored in m_ZombieDetails stays unchanged.
                if (Guide.IsTrialMode)
                {
                    sTempView += "\n\nPurchase game for more skins";
                }
                else
                {
                    sTempView += "\n\nUp && Down on DPad for more skins";
                }
                theSpriteBatch.DrawString(Globe.gFont, sTempView, new Vector2(((Globe.gScreenSize.X * 0.5f) / Globe.gRatio), (Globe.gScreenSize.Y * 0.3f) / Globe.gRatio), Color.WhiteSmoke, 0, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
            }
        }

    }
}
