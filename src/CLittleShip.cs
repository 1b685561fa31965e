/*
 * Moves and draws one ship that drifts on an accumulated velocity. Each Update adds the left
 * thumbstick of its player's pad to the velocity and turns the ship along it. It then moves the
 * ship a tenth of the velocity, wraps it at the screen edges and eases any component beyond
 * kMaxSpeed back by 1. Draw renders the rotated texture centred on the position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    class CLittleShip
    {
        PlayerIndex m_ControlingPlayer;
        Texture2D m_Texture;
        /// <summary>
        /// Velocity in stick units. It is never damped, so the ship keeps drifting after the stick
        /// is released.
        /// </summary>
        Vector2 m_MovingVector;
        Vector2 m_Position;
        float m_Rotation;

        int kMaxSpeed = 100;


        public CLittleShip(PlayerIndex tControlingPlayer)
        {
            m_Texture = Globe.gContentManager.Load<Texture2D>("Players/Ship1");
            m_MovingVector = new Vector2();
            m_Rotation = 0.0f;
            m_Position = new Vector2(Globe.gScreenSize.X * 0.5f, Globe.gScreenSize.Y * 0.5f);
            m_ControlingPlayer = tControlingPlayer;

        }
        public void SetRotation(float f)
        {
            m_Rotation = f;
        }
        public void Update(GameTime UpdateTime)
        {
            
            m_MovingVector.X +=GamePad.GetState(m_ControlingPlayer).ThumbSticks.Left.X;
            // Atan2(X, Y) measures the angle from the up direction toward the right, so a velocity
            // of (1,0) gives π/2.
            SetRotation((float)Math.Atan2(m_MovingVector.X, m_MovingVector.Y));

            m_MovingVector.Y += GamePad.GetState(m_ControlingPlayer).ThumbSticks.Left.Y;
            SetRotation((float)Math.Atan2(m_MovingVector.X, m_MovingVector.Y));


            m_Position.X += m_MovingVector.X / 10.0f;
            // Stick Y is positive upward, while screen Y grows downward, hence the subtraction.
            m_Position.Y -= m_MovingVector.Y / 10.0f;


            // Wraps to the opposite edge. A position of exactly 0 counts as off-screen and jumps
            // to the far edge, unless the ship has just wrapped there from the far edge.
            if (m_Position.X >= Globe.gScreenSize.X)
            {
                m_Position = new Vector2(0, m_Position.Y);
            }
            else if (m_Position.X <= 0)
            {
                m_Position = new Vector2(Globe.gScreenSize.X, m_Position.Y);
            }
            if (m_Position.Y >= Globe.gScreenSize.Y)
            {
                m_Position = new Vector2(m_Position.X, 0);
            }
            else if (m_Position.Y <= 0)
            {
                m_Position = new Vector2(m_Position.X, Globe.gScreenSize.Y);
            }



            // The cap is soft: a component over 100 loses only 1 per frame while a full stick adds
            // up to 1, so it can hover above the limit instead of being clamped.
            if (m_MovingVector.X > kMaxSpeed)
            {
                m_MovingVector.X -= 1.0f;
            }
            if (m_MovingVector.Y > kMaxSpeed)
            {
                m_MovingVector.Y -= 1.0f;
            }

            if (m_MovingVector.X < -kMaxSpeed)
            {
                m_MovingVector.X += 1.0f;
            }
            if (m_MovingVector.Y < -kMaxSpeed)
            {
                m_MovingVector.Y += 1.0f;
            }
        }
        public void Draw(SpriteBatch theSpriteBatch)
        {

            // The centred origin makes rotation turn about the middle of the sprite, and the scale
            // of 2 is divided by Globe.gRatio.
            theSpriteBatch.Draw(m_Texture, m_Position, null, Color.White,
                               m_Rotation, new Vector2(m_Texture.Width / 2, m_Texture.Height / 2), 2.0f/Globe.gRatio, SpriteEffects.None, 1.0f);
        }


    }
}
