/*
 * Builds a fixed table of seven zombie kinds and registers each one as a zombie template with the
 * global entity manager. UnitDetails is a plain holder of per-kind stats behind get and set pairs.
 * The BaseTemplate constructor fills one UnitDetails per kind and adds it to m_Zombies. Only after
 * all seven are in the list does it walk the list and call Globe.gEntMan.CreateZombieTemplate in
 * the same order. The second coordinate of each texture offset is read from the shared
 * Globe.gEnemyType at construction time, so it holds whatever value that global has then.
 */
using Microsoft.Xna.Framework;//<- for the matrix
using System.Collections.Generic;

namespace norviNix
{

    
    /// <summary>
    /// Holds one zombie kind's stats; each field keeps its default (zero, null or Vector2.Zero)
    /// until its setter is called, and no setter checks the value it is given.
    /// </summary>
    public class UnitDetails
    {
        eZombieTypes m_Type;
        string m_Name;
        float m_BuildCost;
        float m_LootDrop;
        /// <summary>
        /// BaseTemplate sets this to (position in its list, Globe.gEnemyType); Vector2 is a struct,
        /// so the stored value does not follow later changes to that global.
        /// </summary>
        Vector2 m_TextureOfset;
        float m_Resistance;

        float m_Size;
        float m_Speed;
        float m_Health;


        public eZombieTypes GetZombieType()
        {
            return m_Type;
        }

        public void SetZombieType(eZombieTypes eType)
        {
            m_Type = eType;
        }

        public string GetName()
        {
            return m_Name;
        }

        public void SetName(string sName)
        {
            m_Name = sName;
        }
        public float GetBuildCost()
        {
            return m_BuildCost;
        }

        public void SetBuildCost(float fBuildCost)
        {
            m_BuildCost = fBuildCost;
        }

        public float GetLootDrop()
        {
           return m_LootDrop;
        }

        public void SetLootDrop(float fCost)
        {
            m_LootDrop = fCost;
        }

        public Vector2 GetTextureOfset()
        {
            return m_TextureOfset;
        }

        public void SetTextureOfset(Vector2 vTextureOfset)
        {
            m_TextureOfset = vTextureOfset;
        }

        public float GetResistance()
        {
            return m_Resistance;
        }

        public void SetResistance(float fResistance)
        {
            m_Resistance = fResistance;
        }

        public float GetSize()
        {
            return m_Size;
        }

        public void SetSize(float fSize)
        {
            m_Size = fSize;
        }

        public float GetSpeed()
        {
            return m_Speed;
        }

        public void SetSpeed(float fSpeed)
        {
            m_Speed = fSpeed;
        }

        public float GetHealth()
        {
            return m_Health;
        }

        public void SetHealth(float fHealth)
        {
            m_Health = fHealth;
        }

    }
    
    public class BaseTemplate : EntityTemplate // does the hard wirk of getting the needed info
    {
        float m_MaxHealthValue;
        /// <summary>
        /// Public, and filled by the constructor in a fixed order from Basic to ResistanceHigh;
        /// registration passes plain values, so changing an entry afterwards does not reach the
        /// templates already created with the entity manager.
        /// </summary>
        public List<UnitDetails> m_Zombies;

       /// <summary>
       /// A plain wrapper over m_MaxHealthValue; the constructor never assigns it, so it reads 0
       /// until something sets it.
       /// </summary>
       public float m_MaxHealth
        {
            get { return m_MaxHealthValue; }
            set { m_MaxHealthValue = value; }
        }

        /// <summary>
        /// The base constructor runs first with the type, name, texture and size; the seven kinds
        /// are then built and registered, so each BaseTemplate constructed asks the entity manager
        /// for seven more zombie templates.
        /// </summary>
        public BaseTemplate(string sType, string sName, string sTexture, float fSize, float fMaxHeath) : base(sType, sName, sTexture, fSize)
        {
            m_Zombies = new List<UnitDetails>();

            // basic zombies
            UnitDetails tDetails;

            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.Basic);
            tDetails.SetName("BasicZombie");
            tDetails.SetBuildCost(25.0f);
            tDetails.SetSize(0.7f);
            tDetails.SetHealth(2f);
            tDetails.SetSpeed(1.5f);
            tDetails.SetLootDrop(20.0f);
            tDetails.SetResistance(0.0f);
            // The column is 0 for the first kind and rises by one per kind to 6 for
            // ResistanceHigh; the row is whatever Globe.gEnemyType holds when this constructor
            // runs.
            tDetails.SetTextureOfset(new Vector2(0, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // basic fast zombies
            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.BasicFast);
            tDetails.SetName("BasicFast");
            tDetails.SetBuildCost(20.0f);
            tDetails.SetSize(0.5f);
            tDetails.SetHealth(1f);
            tDetails.SetSpeed(18.5f);
            tDetails.SetLootDrop(10.0f);
            tDetails.SetResistance(0.0f);
            tDetails.SetTextureOfset(new Vector2(1, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // slow zombies
            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.BasicSlow);
            tDetails.SetName("BasicSlow");
            tDetails.SetBuildCost(100.0f);
            tDetails.SetSize(0.8f);
            tDetails.SetHealth(10f);
            tDetails.SetSpeed(0.1f);
            tDetails.SetLootDrop(30.0f);
            tDetails.SetResistance(0.0f);
            tDetails.SetTextureOfset(new Vector2(2, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // super zombie
            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.BasicSuper);
            tDetails.SetName("BasicSuper");
            tDetails.SetBuildCost(300.0f);
            tDetails.SetSize(1.0f);
            tDetails.SetHealth(20f);
            tDetails.SetSpeed(0.3f);
            tDetails.SetLootDrop(35.0f);
            tDetails.SetResistance(0.0f);
            tDetails.SetTextureOfset(new Vector2(3, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // low resistance zombie
            tDetails = new UnitDetails();
            // The three resistance kinds share size 1.0, health 10 and speed 0.5, and differ only
            // in build cost, loot drop and resistance: 500/10/20, 750/30/40 and 1200/120/70.
            tDetails.SetZombieType(eZombieTypes.ResistanceLow);
            tDetails.SetName("ResistanceLow");
            tDetails.SetBuildCost(500.0f);
            tDetails.SetSize(1.0f);
            tDetails.SetHealth(10f);
            tDetails.SetSpeed(0.5f);
            tDetails.SetLootDrop(10.0f);
            tDetails.SetResistance(20.0f);
            tDetails.SetTextureOfset(new Vector2(4, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // meduim resistance zombie
            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.ResistanceMed);
            tDetails.SetName("ResistanceMed");
            tDetails.SetBuildCost(750.0f);
            tDetails.SetSize(1.0f);
            tDetails.SetHealth(10f);
            tDetails.SetSpeed(0.5f);
            tDetails.SetLootDrop(30.0f);
            tDetails.SetResistance(40.0f);
            tDetails.SetTextureOfset(new Vector2(5, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

            // high resistance zombie
            tDetails = new UnitDetails();
            tDetails.SetZombieType(eZombieTypes.ResistanceHigh);
            tDetails.SetName("ResistanceHigh");
            tDetails.SetBuildCost(1200.0f);
            tDetails.SetSize(1.0f);
            tDetails.SetHealth(10f);
            tDetails.SetSpeed(0.5f);
            tDetails.SetLootDrop(120.0f);
            tDetails.SetResistance(70.0f);
            tDetails.SetTextureOfset(new Vector2(6, Globe.gEnemyType));
            m_Zombies.Add(tDetails);

           
            // Registration waits until the list is complete and follows its order. Each call
            // passes the same "Zombie" type and "Enemies/Zombies" texture, plus the kind's name,
            // size, health, speed, loot drop, type and resistance; build cost and texture offset
            // stay only in m_Zombies.
            for (int i = 0; i < m_Zombies.Count; i++)
            {
                Globe.gEntMan.CreateZombieTemplate("Zombie", m_Zombies[i].GetName(), "Enemies/Zombies", m_Zombies[i].GetSize(), m_Zombies[i].GetHealth(), m_Zombies[i].GetSpeed(), m_Zombies[i].GetLootDrop(), m_Zombies[i].GetZombieType(), m_Zombies[i].GetResistance());    
            }
        }
    }
}
