/*
 * A template type that only passes its arguments on to EntityTemplate; its one constructor is
 * private, so only the class itself can create one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    class KeyItemTemplate : EntityTemplate
    {
        private KeyItemTemplate(string sType, string sName, string sTexture, float fSize)
            : base(sType, sName, sTexture, fSize)
        {
        }
    }
}
