/*
 * Runs a timed loading screen. SetSplashScreen loads the backgrounds, stores the timer and target
 * scene, and switches the global scene to Loading. Update counts the timer down and moves to the
 * target scene on timeout or on a Start press. Draw shows a background and the message. The
 * background is picked lazily and cleared on leaving, so each showing gets a fresh random one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    public class CSplashScreens
    {
        private List<Texture2D> m_Background = new List<Texture2D>(5);

        GamePadState LastGamePadState;

        String m_MessageDisplay;
        bool m_Auto;

        Globe.Scene m_WhereToGo;
        TimeSpan m_WaitingTime;
        TimeSpan m_MaxWaitingTime;
        GamePadState m_CurrentState;

        bool m_BackgroundChosen;
        int m_RandomBackground;

        public void SetSplashScreen(String sTexture, Globe.Scene eWhereToGo, TimeSpan WaitingTime, bool bAuto, String sMessageDisplay)
        {
            // Textures are appended rather than replaced, and Update and Draw index this list, so
            // this must run before them.
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/BG"));
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/BasicControls"));
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/LoadingHint1"));
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/LoadingHint2"));
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/LoadingHint3"));
            m_Background.Add(Globe.gContentManager.Load<Texture2D>("Backgrounds/TheEnemyAndVilages"));

            m_Auto = bAuto;
            m_MessageDisplay = sMessageDisplay;
            m_MaxWaitingTime = WaitingTime;
            m_WaitingTime = WaitingTime;
            m_WhereToGo = eWhereToGo;
            Globe.gCurrentState = Globe.Scene.Loading;
            m_BackgroundChosen = false;
        }

        public void Update(GameTime UpdateTime)
        {
            if (!m_BackgroundChosen)
            {
                // The upper bound is exclusive, so the index always lands on a loaded texture.
                m_RandomBackground = Globe.gRandy.Next(0, m_Background.Count);
                m_BackgroundChosen = true;
            }

            m_CurrentState = GamePad.GetState(Globe.gControllingPlayer[0]); //use player one to control this state

            // A press counts only on the update where Start goes from released to pressed, so
            // holding Start through the timeout does not skip the screen.
            if (m_CurrentState.Buttons.Start == ButtonState.Pressed && LastGamePadState.Buttons.Start == ButtonState.Released)
            {
                if (m_WaitingTime <= TimeSpan.Zero)
                {
                    Globe.gCurrentState = m_WhereToGo;
                    m_BackgroundChosen = false;
                }
            }

            if (m_Auto)
            {
                if (m_WaitingTime <= TimeSpan.Zero)
                {
                    Globe.gCurrentState = m_WhereToGo;
                    m_BackgroundChosen = false;
                }
            }

            // The decrement comes after the checks, so the scene changes on the update after the
            // timer reaches zero. With a 1 s wait and 0.25 s steps, the fifth update is the one
            // that sees zero.
            m_WaitingTime -= UpdateTime.ElapsedGameTime;
            LastGamePadState = m_CurrentState;
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // Waits of 0.2 s or less show the plain backdrop at index 0. Every background is
            // centred on player one's focal point using texture 0's size.
            if (m_MaxWaitingTime > TimeSpan.FromSeconds(.2f))
                theSpriteBatch.Draw(m_Background[m_RandomBackground], new Vector2(Globe.gFocalPoint[0].X - (m_Background[0].Width / 2), Globe.gFocalPoint[0].Y - (m_Background[0].Height / 2)), Color.White);
            else
                theSpriteBatch.Draw(m_Background[0], new Vector2(Globe.gFocalPoint[0].X - (m_Background[0].Width / 2), Globe.gFocalPoint[0].Y - (m_Background[0].Height / 2)), Color.White);

            // A manual screen shows the prompt in white at the centre once the timer ends. While
            // time remains, it shows in green-yellow lower down. An automatic screen past zero
            // shows no text.
            if (m_WaitingTime <= TimeSpan.Zero && !m_Auto)
                theSpriteBatch.DrawString(Globe.gFont, m_MessageDisplay, new Vector2(Globe.gFocalPoint[0].X, Globe.gFocalPoint[0].Y), Color.White, 0, new Vector2(15, 10), 1.0f / Globe.gRatio, SpriteEffects.None, 0.1f);
            else if (m_WaitingTime >= TimeSpan.Zero)
                theSpriteBatch.DrawString(Globe.gFont, m_MessageDisplay, new Vector2(Globe.gFocalPoint[0].X, Globe.gViewport.Height / Globe.gRatio), Color.GreenYellow, 0, new Vector2(15, 10), 1.0f / Globe.gRatio, SpriteEffects.None, 0.1f);
        }
    }
}
