/*
 * Holds a button-position struct and Rules, which stores an objective text and draws it above
 * player one's focal point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace norviNix
{
    public struct Buttons
    {
        public Vector2 s_ButtonPos;
    }

    #region Rules
    public class Rules
    {
        string m_ObjectiveString;

        public void CreateObjective(string sObjective)
        {
            m_ObjectiveString = sObjective;
        }

        public Rules()
        {
            // Empty by default, so Draw works before CreateObjective is called.
            m_ObjectiveString = "";
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The text's top-left sits at the focal point's X, and above its Y by half the left
            // viewport's height divided by gRatio.
            spriteBatch.DrawString(Globe.gFont, m_ObjectiveString, new Vector2(Globe.gFocalPoint[0].X, Globe.gFocalPoint[0].Y - Globe.gLeftViewport.Height/2 / Globe.gRatio), Color.GreenYellow, 0, new Vector2(0, 0), Globe.gTextSizeMed, SpriteEffects.None, 0.1f);  
        }
    }
    #endregion
}
