/*
 * Builds a vertical list of named entries, moves a selection through it from up to two gamepads,
 * and draws it over a background. Callers add entries with AddNavigation in display order, because
 * each entry's index is both its key in m_Nav and its slot in m_Buttons. Update passes the
 * selected label, or "Back", to the caller's Command delegate and plays a sound when that returns
 * true. Movement comes from a D-pad press edge or from the thumbstick held under a repeat delay.
 * Draw also shows a title block whose text depends on Globe.gCurrentState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace norviNix
{
    public class Menu
    {
        /// <summary>
        /// Maps an index to a label. The key equals the position of the matching entry in
        /// m_Buttons, and both Update and Draw rely on that.
        /// </summary>
        Dictionary<int, string> m_Nav;
        List<Buttons> m_Buttons;
        /// <summary>
        /// Index into m_Buttons. Update keeps it between 0 and the last entry, but it starts at 0
        /// even when the list is empty, so GetCurrentPos and an A press need at least one entry.
        /// </summary>
        int m_Selected = 0;
        float m_Spacing;
        Color m_SelectedColour = new Color();
        Color m_UnSelectedColour = new Color();
        Vector2 m_MoveControl = new Vector2();
        GamePadState m_CurrentState;
        float m_Size=0.0f;
        float m_Depth=0.5f;
        Texture2D m_Background;

        /// <summary>
        /// Counts down to the next allowed thumbstick move. It starts at zero, so the first stick
        /// push acts at once.
        /// </summary>
        TimeSpan m_MenuTick;
        TimeSpan m_MenuDelay;

        Texture2D m_ButtonOnTexture=null, m_ButtonOffTexture=null;

        /// <summary>
        /// One previous state per pad for press-edge detection. Default states read as released, so
        /// a button already held on the first frame counts as a press.
        /// </summary>
        GamePadState[] m_LastGamePadState = new GamePadState[2];
        public Vector2 GetCurrentPos()
        {
            return m_Buttons[m_Selected].s_ButtonPos;
        }
        private void SetButtonOnTexture(string tTexture)
        {
            m_ButtonOnTexture = Globe.gContentManager.Load<Texture2D>(tTexture);
        }
        private void SetButtonOffTexture(string tTexture)
        {
            m_ButtonOffTexture = Globe.gContentManager.Load<Texture2D>(tTexture);
        }

        /// <summary>
        /// The spacing grows by the scaled height of m_ButtonOnTexture. For example, spacing 10, a
        /// 40-pixel texture, size 1 and gRatio 2 give 10 + 40*1/2 = 30.
        /// </summary>
        public Menu(string ButtonTextureOn, string ButtonTextureOff, float fSpacing, Color cSelected, Color cUnSelected, float fMenuMoveDelay, float fSize)
        {
            m_ButtonOnTexture = Globe.gContentManager.Load<Texture2D>(ButtonTextureOff);
            m_ButtonOffTexture = Globe.gContentManager.Load<Texture2D>(ButtonTextureOn);
            m_Background= Globe.gContentManager.Load<Texture2D>("Backgrounds/BG");
            m_Nav = new Dictionary<int, string>();
            m_Buttons = new List<Buttons>();
            m_Size = fSize/ Globe.gRatio;
            m_MenuDelay = TimeSpan.FromSeconds(fMenuMoveDelay);

            m_Spacing = fSpacing;
            m_SelectedColour = cSelected;
            m_UnSelectedColour = cUnSelected;
            m_Spacing += m_ButtonOnTexture.Height * fSize/ Globe.gRatio;
        }
        /// <summary>
        /// Text-only form: with no button textures loaded, Draw shows labels alone, and the spacing
        /// grows by the scaled size instead of by a texture height.
        /// </summary>
        public Menu(float fSpacing, Color cSelected, Color cUnSelected, float fMenuMoveDelay, float fSize)
        {
            m_Nav = new Dictionary<int, string>();
            m_Buttons = new List<Buttons>();
            m_Size = fSize/ Globe.gRatio;
            m_MenuDelay = TimeSpan.FromSeconds(fMenuMoveDelay);
            m_Background = Globe.gContentManager.Load<Texture2D>("Backgrounds/BG");
            m_Spacing = fSpacing;
            m_SelectedColour = cSelected;
            m_UnSelectedColour = cUnSelected;
            m_Spacing += fSize/ Globe.gRatio;
        }

        /// <summary>
        /// Appends an entry centred horizontally, keyed by the count before the add, so keys run 0,
        /// 1, 2 in call order. Y uses the count after the add: entry n (counting from 1) sits
        /// m_Spacing*n/2/gRatio below the middle, so spacing 30 and gRatio 1 give 15, 30, 45.
        /// </summary>
        public void AddNavigation(string sNavName)
        {

            Buttons tmp = new Buttons();
            m_Nav.Add(m_Nav.Count, sNavName);
            tmp.s_ButtonPos.X = Globe.gViewport.Width / 2;
            tmp.s_ButtonPos.Y = (Globe.gViewport.Height / 2) + (m_Spacing * m_Nav.Count() / 2.0f / Globe.gRatio);
            m_Buttons.Add(tmp);

        }

        /// <summary>
        /// Renames every entry whose label equals tBttn, leaving positions and selection untouched.
        /// If nothing matches, nothing changes.
        /// </summary>
        public void ChangeButton(string tBttn, string tChangeButton)
        {
            for (int i = 0; i < m_Nav.Count; i++)
            {
                if (m_Nav.ElementAt(i).Value.Equals(tBttn))
                {
                    m_Nav[m_Nav.ElementAt(i).Key] = tChangeButton;
                }
            }
        }

        /// <summary>
        /// The Command return value only decides whether a sound plays. Pads whose Globe.gGamer
        /// slot is null are skipped entirely, and their previous state is not stored.
        /// </summary>
        public void Update(GameTime UpdateTime, Func<string, bool> Command)
        {
            // The repeat timer runs down once a frame, however many pads are signed in.
            m_MenuTick -= UpdateTime.ElapsedGameTime;
            for(int i=0; i<2; i++)
            {
                // Each pad keeps its own previous state, so edge detection compares a pad with
                // itself.
                m_CurrentState = GamePad.GetState(Globe.gControllingPlayer[i]);
                if (Globe.gGamer[i] != null)
                {




                    if (m_CurrentState.Buttons.A == ButtonState.Pressed
                        && m_LastGamePadState[i].Buttons.A == ButtonState.Released)
                    {
                        if(Command(m_Nav[m_Selected]))
                        {
                            Globe.gSoundManager.GetSound(Globe.Sounds.SellTower.ToString()).Play(Globe.gVolume, 0, 0);
                        }
                    }
                    if (m_CurrentState.Buttons.B == ButtonState.Pressed
                        && m_LastGamePadState[i].Buttons.B == ButtonState.Released)
                    {
                        if (Command("Back"))
                        {
                            Globe.gSoundManager.GetSound(Globe.Sounds.PlaceTower.ToString()).Play(Globe.gVolume, 0, 0);
                        }
                    }
                    m_MoveControl.Y = GamePad.GetState(Globe.gControllingPlayer[i]).ThumbSticks.Left.Y;
                    // The stick moves only once the shared timer has run out, while a D-pad press
                    // acts on its edge whatever the timer says. Either one resets the timer, even
                    // at the top where the selection cannot move.
                    if ((m_MoveControl.Y > 0 && m_MenuTick <= TimeSpan.Zero)
                        || (GamePad.GetState(Globe.gControllingPlayer[i]).DPad.Up == ButtonState.Pressed
                        && m_LastGamePadState[i].DPad.Up == ButtonState.Released))
                    {
                        if (m_Selected > 0)
                        {
                            m_Selected--;
                            Globe.gSoundManager.GetSound(Globe.Sounds.UpGradeTower.ToString()).Play(Globe.gVolume, 0, 0);
                        }
                        m_MenuTick = m_MenuDelay;

                    }
                    // Same rule downward. Once one pad moves, the reset timer blocks another pad's
                    // stick in the same frame but not its D-pad edge.
                    if ((m_MoveControl.Y < 0 && m_MenuTick <= TimeSpan.Zero
                        || (GamePad.GetState(Globe.gControllingPlayer[i]).DPad.Down == ButtonState.Pressed
                        && m_LastGamePadState[i].DPad.Down == ButtonState.Released)))
                    {
                        if (m_Selected < m_Buttons.Count-1)
                        {
                            m_Selected++;
                            Globe.gSoundManager.GetSound(Globe.Sounds.UpGradeTower.ToString()).Play(Globe.gVolume, 0, 0);
                        }
                        m_MenuTick = m_MenuDelay;

                    }
                    // Stored after handling, so the next frame compares against this one.
                    m_LastGamePadState[i] = m_CurrentState;
                }
            }


        }
        public void Draw(SpriteBatch theSpriteBatch)
        {
            string sTitle = "";

            theSpriteBatch.Draw(m_Background, new Vector2(Globe.gFocalPoint[0].X- m_Background.Width / 2, Globe.gFocalPoint[0].Y- m_Background.Height / 2), Color.White);
            // The main menu title lists both player slots as a gamertag or a Start prompt,
            // followed by a demo notice or the unlocked level count. The paused title shows the
            // volume to one decimal.
            if (Globe.gCurrentState == Globe.Scene.MainMenu)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (Globe.gGamer[i] != null)
                    {
                        sTitle = sTitle + "\n" + Globe.gGamer[i].Gamertag;
                    }
                    else
                    {
                        sTitle = sTitle + "\nPress Start";
                    }
                }
                if(Guide.IsTrialMode)
                {
                    sTitle = sTitle + "\n\nNo Saving\nDuring Demo!";
                }
                else
                {
                    sTitle = sTitle + "\n\nCurrent Level: " + Globe.gLevelsUnlocked;
                }
            }
            else if (Globe.gCurrentState == Globe.Scene.Paused)
            {
                sTitle = sTitle + "Sound Level: " + Globe.gVolume.ToString("0.0");
            }

            theSpriteBatch.DrawString(Globe.gFont, sTitle,
                                        new Vector2(Globe.gFocalPoint[0].X - (Globe.gRightViewport.Width/2), Globe.gFocalPoint[0].Y),
                                        Color.WhiteSmoke, 0, new Vector2(0, 0), Globe.gTextSizeMed,
                                        SpriteEffects.None, m_Depth);
            // Only indices with a label in m_Nav are drawn, which holds for every entry added
            // through AddNavigation.
            for (int i = 0; i < m_Buttons.Count; i++)
            {
                Buttons button = m_Buttons[i];
                if (m_Nav.ContainsKey(i))
                {
                    if (i == m_Selected)
                    {
                        if (m_ButtonOnTexture != null)
                        {
                            // In m_Size+0.2f/gRatio the division binds first, so only the 0.2 is
                            // scaled: m_Size 0.5 with gRatio 2 gives 0.6.
                            theSpriteBatch.Draw(m_ButtonOffTexture,
                                                new Vector2(button.s_ButtonPos.X, button.s_ButtonPos.Y),
                                                null, Color.Wheat, 0, new Vector2(m_ButtonOffTexture.Width / 2, 0), m_Size+0.2f/ Globe.gRatio,
                                                SpriteEffects.None, m_Depth);

                        }
                        theSpriteBatch.DrawString(Globe.gFont, m_Nav[i],
                                                new Vector2(button.s_ButtonPos.X, button.s_ButtonPos.Y),
                                                Color.Wheat, 0, new Vector2(0, 0), m_Size,
                                                SpriteEffects.None, m_Depth);
                    }
                    else
                    {
                        if (m_ButtonOnTexture != null)
                        {
                            // Unselected entries whose index is below Globe.gLevelsUnlocked get a
                            // Wheat tint, and the rest are Black. With 2 levels unlocked, entries
                            // 0 and 1 are Wheat.
                            if (i < Globe.gLevelsUnlocked)
                            {
                            theSpriteBatch.Draw(m_ButtonOnTexture,
                                                new Vector2(button.s_ButtonPos.X, button.s_ButtonPos.Y),
                                                null, Color.Wheat, 0, new Vector2(m_ButtonOffTexture.Width / 2, 0), m_Size+0.2f/ Globe.gRatio,
                                                SpriteEffects.None, m_Depth);
                            }
                            else
                            {
                            theSpriteBatch.Draw(m_ButtonOnTexture,
                                                new Vector2(button.s_ButtonPos.X, button.s_ButtonPos.Y),
                                                null, Color.Black, 0, new Vector2(m_ButtonOffTexture.Width / 2, 0), m_Size+0.2f/ Globe.gRatio,
                                                SpriteEffects.None, m_Depth);
                            }
                        }

                        // Unselected labels are always purple, whether or not the entry is
                        // unlocked.
                        theSpriteBatch.DrawString(Globe.gFont, m_Nav[i],
                                    new Vector2(button.s_ButtonPos.X, button.s_ButtonPos.Y),
                                    Color.Purple, 0, new Vector2(0, 0), m_Size,
                                    SpriteEffects.None, m_Depth);
                    }
                    
                }
            }
        }

    }

}
