/*
 * Shows a browsable set of fourteen tower cards, each a texture paired with a description read
 * from a text file under Game1.fullPath + "/TextFiles/". The first Update call finds m_Cards null
 * and runs LoadDetails, which fills m_Cards and m_CardString side by side, so one index picks both
 * a texture and its text. Later Update calls move m_CurrentCards with the shoulder buttons,
 * wrapping at both ends. Each button acts only on the frame it goes from released to pressed,
 * judged against m_LastGamePadState, and B leaves for the main menu through the global splash
 * screen. Draw does nothing until the cards are loaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Collections.Generic;

namespace norviNix
{
    public class CTowerCards
    {
        /// <summary>
        /// Holds the pad state from the end of the previous Update, so a button acts only on the
        /// frame it becomes pressed and holding it does not repeat the action every frame.
        /// </summary>
        GamePadState m_LastGamePadState;
        /// <summary>
        /// Index into both m_Cards and m_CardString; Update keeps it within 0 to m_Cards.Count - 1.
        /// </summary>
        int m_CurrentCards;
        /// <summary>
        /// Null until the first Update; both Draw and Update treat null here as meaning the cards
        /// are not loaded yet.
        /// </summary>
        List<Texture2D> m_Cards;
        /// <summary>
        /// Description texts in card order; each entry is either the file's full contents or, if
        /// reading failed, the exception's message.
        /// </summary>
        List<string> m_CardString;

        /// <summary>
        /// Each card's texture is loaded before its text is read; a text file that fails to open
        /// puts its error message in the text's place, so every description stays on its card.
        /// </summary>
        public void LoadDetails()
        {
            // Resets the selection, so every load starts on the first card, the kinetic tower.
            m_CurrentCards = 0;
            // New lists replace any left by an earlier call, so calling this again reloads the
            // cards instead of appending to them.
            m_Cards = new List<Texture2D>();
            m_CardString = new List<string>();


            // Each description file is looked up here by its tower name plus .txt, for example
            // KineticTower.txt.
            string sFileLevelPath = Game1.fullPath + @"/TextFiles/";
            

            // Kinetic tower
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/KineticTower"));
            try
            {
                // The reader is closed when the try block is left, also when reading throws.
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "KineticTower.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    // Each line gets a trailing newline, so a file with lines "A" and "B" becomes
                    // "A\nB\n"; an empty file gives an empty string.
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                // The text is added only after the whole file has been read; a failed read adds its
                // error message instead, so m_CardString stays in the same order as m_Cards.
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                // A failed read raises the shared exception flag and stores its stack trace
                // globally; a later failure overwrites that trace, so only the last one is kept.
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Minigun
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Minigun"));
            // Each of the thirteen blocks after the kinetic tower repeats its pattern with its own
            // texture path and text file; a new card needs both a texture add and a text block in
            // the same position, or the two lists fall out of step.
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Minigun.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Sniper
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Sniper"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Sniper.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }


            // Plasmer
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Plasma"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Plasma.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // RailGun
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/RailGun"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "RailGun.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Factory
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Factory"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Factory.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Mine
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Mine"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Mine.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // FlameMine
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/FlameMine"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "FlameMine.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // FreezeMine
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/FreezeMine"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "FreezeMine.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Flamer
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Flamer"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Flamer.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Freezer
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Freezer"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Freezer.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // FrictionTower
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/FrictionTower"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "FrictionTower.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Scorcher
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/Scorcher"));
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "Scorcher.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }

            // Infitie
            m_Cards.Add(Globe.gContentManager.Load<Texture2D>("Towers/InfiniteTower"));
            // This is the last card, index 13; Update wraps from here back to index 0 on a right
            // shoulder press.
            try
            {
                using StreamReader sFileTextReader = new StreamReader(sFileLevelPath + "InfiniteTower.txt");
                string sTempTxtHold = "";
                while (!(sFileTextReader.EndOfStream))
                {
                    sTempTxtHold += sFileTextReader.ReadLine();
                    sTempTxtHold += "\n";
                }
                m_CardString.Add(sTempTxtHold);
            }
            catch (Exception ex)
            {
                Globe.gExceptionThrown = true;
                Globe.gExceptionString = ex.StackTrace;
                m_CardString.Add(ex.Message);
            }


        }

        /// <summary>
        /// On the call that finds m_Cards null, this loads the cards and skips the shoulder checks,
        /// but the B check and the pad-state save still run on that same frame.
        /// </summary>
        public void Update(GameTime UpdateTime)
        {
            // Loading waits for the first Update, so the content manager and file path are read
            // only then.
            if (m_Cards == null)
            {
                LoadDetails();
            }
            else 
            {
                // The left shoulder moves back one card and wraps from 0 to the last index: with
                // fourteen cards, 0 becomes 13.
                if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.LeftShoulder == ButtonState.Pressed && m_LastGamePadState.Buttons.LeftShoulder == ButtonState.Released)
                {
                    // The same PlaceTower sound is played as the click for all three buttons
                    // handled here.
                    Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                    
                    if (m_CurrentCards > 0)
                        m_CurrentCards--;
                    else
                        m_CurrentCards = m_Cards.Count - 1;
                }

                // The right shoulder moves forward one card and wraps from the last index to 0: 13
                // becomes 0, and 5 becomes 6.
                if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.RightShoulder == ButtonState.Pressed && m_LastGamePadState.Buttons.RightShoulder == ButtonState.Released)
                {
                    Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);

                    if (m_CurrentCards < m_Cards.Count - 1)
                        m_CurrentCards++;
                    else
                        m_CurrentCards = 0;
                }
            }

            // This check sits outside the loaded branch, so B hands the switch to the main menu
            // scene to the global splash screen even on the frame that loaded the cards.
            if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0.0f, 0.0f);
                Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2), true, "Loading");
            }


            // Saved last, on every call, so the next call's released-to-pressed tests compare
            // against this frame.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer[0]);
        }

        /// <summary>
        /// Draws nothing before the first Update has loaded the cards; after that, the same index
        /// reads both lists.
        /// </summary>
        public void Draw(SpriteBatch theSpriteBatch)
        {
            if (m_Cards != null)
            {
                // The card is placed at 20% of the screen width and 30% of its height, each
                // divided by Globe.gRatio, and scaled by 2.7 / gRatio. For example, a 1280 by 720
                // screen with gRatio 1 puts it at (256, 216).
                theSpriteBatch.Draw(m_Cards[m_CurrentCards], new Vector2(((Globe.gScreenSize.X * 0.2f) / Globe.gRatio), (Globe.gScreenSize.Y * 0.3f) / Globe.gRatio), null, Color.White, 0, new Vector2(0, 0), 2.7f / Globe.gRatio, SpriteEffects.None, 0.1f);
                // The text starts at half the screen width on the same row as the card, so with
                // the same numbers it begins at (640, 216); both draws use layer depth 0.1.
                theSpriteBatch.DrawString(Globe.gFont, m_CardString[m_CurrentCards], new Vector2(((Globe.gScreenSize.X * 0.5f) / Globe.gRatio), (Globe.gScreenSize.Y * 0.3f) / Globe.gRatio), Color.WhiteSmoke, 0, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None,0.1f);
            }
        }

    }
}
