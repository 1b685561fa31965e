/*
 * Draws a chat box with the current entry of a message array, scaled and placed relative to the
 * camera focal point. On the final entry it also draws A and B button icons as the yes and no
 * choices. SetupMessageCount must run after m_Messages is filled, because Draw compares
 * m_CurrentMessage against the count it stores. Until both are set, Draw shows nothing.
 */
using System;
using System.Linq;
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
    public class CChat
    {
        Texture2D m_Background;
        string[] m_Messages;
        SMessage msg;
        TimeSpan m_WaitTimeTick = TimeSpan.Zero;
        TimeSpan m_WaitingTime = TimeSpan.FromSeconds(1f);
        Int32 m_CurrentMessage = 0;
        Int32 m_MessageCount = 0;

        GamePadState m_LastGamePadState, m_CurrentState;

        /// <summary>
        /// Counts only entries that are neither null nor empty, so an array of {"Hi", null, ""}
        /// gives a count of 1.
        /// </summary>
        void SetupMessageCount()
        {
            m_MessageCount = 0;
            for(int i = 0; i < m_Messages.Count(); ++i)
            {
                if(m_Messages[i] != null && m_Messages[i] != "")
                {
                    ++m_MessageCount;
                }
            }
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {
            // The texture is loaded on the first Draw rather than in the constructor, and is kept
            // for later frames.
            if (m_Background == null)
            {
                m_Background = Globe.gContentManager.Load<Texture2D>("Backgrounds/ChatBg");
            }

            // All offsets are fractions of the viewport divided by gRatio. With a 1280x720
            // viewport and gRatio 1, the box sits 216 below the focal point, and the icons sit 288
            // below it, one 384 to the left and one 320 to the right.
            Vector2 pos = new Vector2(Globe.gFocalPoint.X, Globe.gFocalPoint.Y + Globe.gViewport.Height * .3f / Globe.gRatio);
            Vector2 okPos = new Vector2(Globe.gFocalPoint.X - Globe.gViewport.Width * 0.3f / Globe.gRatio, Globe.gFocalPoint.Y + Globe.gViewport.Height * 0.4f / Globe.gRatio);
            Vector2 noPos = new Vector2(Globe.gFocalPoint.X + Globe.gViewport.Width * 0.25f / Globe.gRatio, Globe.gFocalPoint.Y + Globe.gViewport.Height * 0.4f / Globe.gRatio);

            if(m_Messages != null && m_CurrentMessage < m_MessageCount)
            {
                if (m_Messages != null && m_Messages[m_CurrentMessage] != null && m_Messages[m_CurrentMessage].Length > 0)
                {
                    theSpriteBatch.Draw(m_Background, pos, null, Color.Wheat, 0, new Vector2(m_Background.Width * 0.5f, 0), new Vector2(3 / Globe.gRatio, 1.5f / Globe.gRatio), SpriteEffects.FlipVertically, 0.9f);
                    theSpriteBatch.DrawString(Globe.gFont, m_Messages[m_CurrentMessage], pos, Color.Orange, 0, new Vector2(m_Background.Width + 45 + 40, -10), 0.8f / Globe.gRatio, SpriteEffects.None, 1);
                }

                // Index m_MessageCount - 1 counts as the last message, and that is where the reply
                // choices appear.
                if(m_Messages != null && m_CurrentMessage == m_MessageCount - 1)
                {
                    theSpriteBatch.Draw(Globe.gButtonTextures[(int)CButton.EState.eA], new Vector2(okPos.X, okPos.Y), null, Color.Wheat, 0, new Vector2(0, 0), 0.5f / Globe.gRatio, SpriteEffects.None, 0.9f);
                    theSpriteBatch.Draw(Globe.gButtonTextures[(int)CButton.EState.eB], new Vector2(noPos.X, noPos.Y), null, Color.Wheat, 0, new Vector2(0, 0), 0.5f / Globe.gRatio, SpriteEffects.None, 0.9f);
                }
            }
        }

        public CChat() { }
    }
}
