/*
 * Runs the credits screen, drawing a fixed list of credit lines in random colours over one small
 * ship per joined player. The constructor fills the lines, the ships and the colours. Each Update
 * rebuilds the ships if more players have joined, then checks for a fresh B press by the first
 * controlling player and moves the ships along. Draw renders the ships first and the text on top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace norviNix
{
    class CCredits
    {
        GamePadState m_LastGamePadState;
        /// <summary>
        /// Number of players the ship array was built for; Update compares it with
        /// Globe.gNextPlayer to notice new players.
        /// </summary>
        int m_ShipCount;
        List<string> m_PeopleToCredit = new List<string>();
        CLittleShip[] m_Ships;
        /// <summary>
        /// One random colour per credit line, indexed by line number, so the list can hold up to
        /// ten lines.
        /// </summary>
        Color[] m_Colours = new Color[10];

        
        public CCredits()
        {
            m_ShipCount = Globe.gNextPlayer;
            m_Ships = new CLittleShip[Globe.gNextPlayer];

            m_PeopleToCredit.Add("Out Source Sound From - http://opengameart.org/\n");
            m_PeopleToCredit.Add("Sound Intro1- Composer Alpha\n\n"); 
            m_PeopleToCredit.Add("Sound GreySectorv0_85 - Composer Beta\n");
            m_PeopleToCredit.Add("Sound cut_grunt2: SoundSmith\n");
            m_PeopleToCredit.Add("\n\nArtist PixelPainter\n\n");
            m_PeopleToCredit.Add("Dev CodeWright\n\n");
            m_PeopleToCredit.Add("\n\nQuietOwl mental inspector!\n\n");
		    
        
            for(int col = 0; col < Globe.gNextPlayer; col++)
            {
                m_Ships[col] = new CLittleShip(Globe.gControllingPlayer[col]);
            }

            for(int i = 0; i < 10; i++)
            {
                // Each channel is drawn from 25 to 254, since Random.Next excludes its upper
                // bound, so no line is fully black.
                m_Colours[i] = new Color(Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255), Globe.gRandy.Next(25,255)); 
            }

        }

        public void Update(GameTime UpdateTime)
        {
            // When a player joins, the whole array is replaced and every ship is created anew, not
            // just the new player's.
            if(Globe.gNextPlayer > m_ShipCount)
            {
                m_Ships = new CLittleShip[Globe.gNextPlayer];

                 for(int col = 0; col < Globe.gNextPlayer; col++)
                {
                    m_Ships[col] = new CLittleShip(Globe.gControllingPlayer[col]);
                }

                m_ShipCount = Globe.gNextPlayer;
            }

            // Fires once per press: B must be down now and up in the state saved at the end of the
            // previous Update. It then plays a sound and starts a 0.2 second splash back to the
            // main menu.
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
            foreach(CLittleShip i in m_Ships)
            {
                i.Draw(theSpriteBatch);
            }


            for(int i = 0; i < m_PeopleToCredit.Count; i ++)
            {
                theSpriteBatch.DrawString(Globe.gFont,  m_PeopleToCredit[i],
                                                        new Vector2(Globe.gScreenSize.X * 0.3f, Globe.gScreenSize.Y * 0.3f + ((30 * i)/ Globe.gRatio)), 
                                                        m_Colours[i], 0f, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);
            }

        }
    }
}
