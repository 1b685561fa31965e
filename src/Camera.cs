/*
 * Builds a 2D view matrix that shifts the world so a tracked position appears at (200, 250) on
 * screen; for a position of (1000, 800) the translation is (-800, -550).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    class Camera
    {
        Matrix m_Transform;
        Vector2 m_Centre;

        public Matrix GetMatrix()
        {
            return m_Transform;
        }
        public void Update(Vector2 vPosition)
        {
            m_Centre = new Vector2(vPosition.X - 200.0f, vPosition.Y-250.0f);
            m_Transform = Matrix.CreateScale(new Vector3(1, 1, 0)) *
                                                            Matrix.CreateTranslation(new Vector3(-m_Centre.X, -m_Centre.Y, 0));
        }


    }
}
