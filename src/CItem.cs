using System;

namespace norviNix
{
    /// <summary>
    /// Item class that can heal, hurt and get extra effects from items
    /// </summary>
    public class CItem
    {
        public String Name;
        public String Type;
        public String SubType;
        public int Index;
        /// <summary>
        /// Set to 0 by the constructor, so a new item starts with zero quantity or level.
        /// </summary>
        public int QntyOrLevel;
        //extra number is extra effects and damages 
        public float Extra;
        public int Price;
        /// <summary>
        /// 1 for yourself
        /// 0 for other
        /// </summary>
        public bool SelfOrOther;

        public CItem()
        {
            QntyOrLevel = 0;
        }
        /// <summary>
        /// Uses the item
        /// </summary>
        /// <returns>a level of some sort</returns>
        public virtual float Use()
        {
            return 0f;
        }
    }
}
