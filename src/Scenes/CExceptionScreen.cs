/*
 * Shows Globe.gExceptionString in one randomly picked colour and tilt. On a fresh B press by the
 * first controlling player it plays a sound, starts the splash back to the main menu and clears
 * Globe.gExceptionThrown.
 */
using System;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace norviNix.Scenes
{
    class CExceptionScreen
    {
        const int kRandyCount = 10;

        GamePadState m_LastGamePadState;

        Color[] m_Colours = new Color[kRandyCount];
        float[] m_RandomRot = new float[kRandyCount];
        /// <summary>
        /// Random.Next(0,9) yields 0 to 8, so one of the first nine colour and tilt slots is picked
        /// once per screen instance.
        /// </summary>
        int m_RandyIndex = Globe.gRandy.Next(0,9);

        public CExceptionScreen()
        {
            for(int i = 0; i < kRandyCount; i++)
            {
                m_Colours[i] = new Color(Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255)); 
                m_RandomRot[i] = Globe.gRandy.Next(-5,5);
            }

        }

        public void Update(GameTime UpdateTime)
        {
            
            // B must be down now and up in the state saved last frame, so one press acts only
            // once.
            if (GamePad.GetState(Globe.gControllingPlayer[0]).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
                                
                Globe.gSplashScreen.SetSplashScreen("Backgrounds/BG", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.2f), true, "Loading");

                Globe.gExceptionThrown = false;
            }

            // Kept for the next frame's press edge.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer[0]);
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // The text starts left of the focal point by half the screen width scaled by
            // Globe.gRatio, at the focal point's height.
            theSpriteBatch.DrawString(Globe.gFont, Globe.gExceptionString,
                                                          new Vector2(Globe.gFocalPoint[0].X - Globe.gScreenSize.X * 0.5f/ Globe.gRatio, Globe.gFocalPoint[0].Y), 
                                                          m_Colours[m_RandyIndex], MathHelper.ToRadians(m_RandomRot[m_RandyIndex]), new Vector2(Globe.gSaveData.gNames[m_RandyIndex].Length * 0.5f, 0), Globe.gTextSizeSmall, SpriteEffects.None, 0.1f); 
            
        }
      
    }
}
