/*
 * An entity template for projectiles that adds a speed; CProjectile multiplies this speed by its
 * unit target vector to get the distance it moves on each update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class CProjectileTemplate:EntityTemplate
    {
        float m_Speed;

        public float GetSpeed()
        {
            return m_Speed;
        }
        public void SetSpeed(float fSpeed)
        {
            m_Speed = fSpeed;
        }

        public
         CProjectileTemplate(string sType, string sName, string sTexture, float fSize,float fSpeed)
            :
            base(sType, sName, sTexture, fSize)
        {
            m_Speed = fSpeed;
        }
    }
}
