/*
 * A short-lived projectile entity. Each Update moves it against its target vector, scaled by the
 * template's speed, and counts down a fixed life, returning false once that life has run out.
 * Drawing is left to the base entity. CTowerBase passes a normalized tower-minus-zombie vector, so
 * subtracting it carries the shot from the tower toward the zombie.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    public class CProjectile:CEntity
    {
        CProjectileTemplate m_Template;

        Vector2 m_TargetVector;

        TimeSpan m_Life;
        public CProjectile(int iUID, EntityTemplate tTemplate, string sName,Vector2 vPos, float fDepth, Vector2 vTileNumber,Vector2 vTargetVector,float fRotation)
            :
            base(iUID, tTemplate, sName, vPos, fDepth, vTileNumber)
            
        {
             m_Template=(CProjectileTemplate)tTemplate;
             m_TargetVector = vTargetVector;
             m_Rotation = fRotation;
             m_Life = TimeSpan.FromSeconds(0.05f);

        }

        public override bool Update(GameTime gameTime)
        {
            // The step is per call and is not scaled by elapsed time, so at speed 10 a shot moves
            // 10 units each update.
            m_Position.X -= m_TargetVector.X*m_Template.GetSpeed();
            m_Position.Y -= m_TargetVector.Y*m_Template.GetSpeed();
           

            //Subtract dt from life
            m_Life -= gameTime.ElapsedGameTime;

            //If no time left, return false so it can be destroyed.
            if (m_Life <= TimeSpan.Zero)
            {
                return false;
            }

            //Do all other entitie's updates
            return base.Update(gameTime);
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch theSpriteBatch)
        {
            base.Draw(theSpriteBatch);
        }

    }
}
