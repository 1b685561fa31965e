/*
 * Holds a layer's tiles as a node array, assigned from outside.
 */
namespace norviNix
{
    public class CLayer
    {
        CNode[] m_Tiles;
        public CNode[] Tiles { get { return m_Tiles; } set { m_Tiles = value; } }

        public CLayer()
        {

        }
    }
}
