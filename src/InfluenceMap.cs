/*
 * Keeps a square grid of floats over the map. Callers raise or lower it around a cell, and the
 * change fades by half per step along eight straight lines. GetInfluence reads the value back from
 * a world position.
 */
using Microsoft.Xna.Framework;

namespace norviNix
{
    /// <summary>
    /// assigns a neg value to every point that is near the input, tells us how dangerous it is to walk their
    /// </summary>
    public class InfluenceMap
    {
        /// <summary>
        /// Indexed [x, y] in cells, with gMapSize cells per side, and all zero at the start.
        /// </summary>
        float[,] m_Influence;
        
        //fInfluence = amount to negitivly or positivly change it
        private float kDropOff = .07f;
        public InfluenceMap()
        {
            m_Influence = new float[Globe.gMapSize, Globe.gMapSize];
        }

        public float GetInfluence(float x, float y)
        {
            // World coordinates become cells by dividing by the cell size and truncating. With
            // gGridSize 32, x = 100 gives 3.125 and cell 3, so inputs must lie within the map.
            float tempx = (x / Globe.gGridSize);
            float tempy = (y / Globe.gGridSize);

            return m_Influence[(int)tempx, (int)tempy];
        }

        public void GenInfluence(int x, int y, float fInfluence)
        {
            //make the temp array
            float[,] temp = new float[Globe.gMapSize, Globe.gMapSize];

            //load the current array and save it as temp
            for (int i = 0; i < Globe.gMapSize; i++)
            {
                for (int j = 0; j < Globe.gMapSize; j++)
                {
                    temp[i, j] = m_Influence[i, j];
                }
            }

            int iCount = 0;
            // Effects add to what is already there, so repeated calls on the same cell stack.
            temp[x, y] += fInfluence;
            // The spread starts at half the centre amount and halves per ring until its size is at
            // most kDropOff. With fInfluence 1, it adds 0.5, 0.25 and 0.125 at distances 1 to 3,
            // then stops at 0.0625. Any amount of size 0.14 or less touches only the centre.
            float FloatLoop = (fInfluence * .5f); 
            
            // Testing both signs lets negative influence spread the same way as positive.
            while (FloatLoop > kDropOff || FloatLoop < -kDropOff)
            {
                iCount ++;
                //left
                Vector2 SetSpot = new Vector2(x, y - iCount);
                // Each ray bounds-checks only the coordinates it moves, so x and y themselves must
                // already be valid cells.
                if (SetSpot.Y >= 0)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //right
                SetSpot = new Vector2(x + iCount, y - iCount);
                if (SetSpot.X < Globe.gMapSize && SetSpot.Y >= 0)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //up
                SetSpot = new Vector2(x + iCount, y);
                if (SetSpot.X < Globe.gMapSize)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //Ne
                SetSpot = new Vector2(x + iCount, y + iCount);
                if (SetSpot.X < Globe.gMapSize && SetSpot.Y < Globe.gMapSize)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //sou
                SetSpot = new Vector2(x, y + iCount);
                if (SetSpot.Y < Globe.gMapSize)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //se
                SetSpot = new Vector2(x - iCount, y + iCount);
                if (SetSpot.X >= 0 && SetSpot.Y < Globe.gMapSize)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //nor
                SetSpot = new Vector2(x - iCount, y);
                if (SetSpot.X >= 0)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                //sw
                SetSpot = new Vector2(x - iCount, y - iCount);
                if (SetSpot.X >= 0 && SetSpot.Y >= 0)
                    temp[(int)SetSpot.X, (int)SetSpot.Y] += FloatLoop;
                

                FloatLoop *= .5f;
            }

            //load the temp back into the real influence map
            for (int i = 0; i < Globe.gMapSize; i++)
            {
                for (int j = 0; j < Globe.gMapSize; j++)
                {
                    m_Influence[i, j] = temp[i, j];
                }
            }
        }
    }
}
