/*
 * A plain value type that holds a villager's type, name, cost and one more float, each behind a
 * get/set pair with no checks. Because it is a struct, it is copied on assignment, so a setter
 * called on a copy leaves the original unchanged. A default instance has a null name and zero
 * cost.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace norviNix
{
    /// <summary>
    /// Contains the individual structs for each villager. 
    /// </summary>
    struct sVilages
    {
        Vilages m_VilagerType;
        string m_Name;

        float m_Cost;
        float m_Float;

        //Accessors
        public Vilages GetVilagerType()
        {
            return m_VilagerType;
        }
        public void  SetVilagerType(Vilages eType)
        {
            m_VilagerType = eType;
        }



        public string GetName()
        {
            return m_Name;
        }
        public void SetName(string sName)
        {
            m_Name = sName;
        }



        public float GetCost()
        {
            return m_Cost;
        }
        public void  SetCost(float fCost)
        {
            m_Cost = fCost;
        }



        public float GetFloat()
        {
            return m_Float;
        }
        public void SetFloat(float fFloat)
        {
            m_Float = fFloat;
        }
       


    }
}
