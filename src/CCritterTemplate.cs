/*
 * Plain data record for one creature kind: base stats, element matchups, level and index fields,
 * plus a list of attack names that SetupPossibleAttacks resolves into TemplateAttacks through
 * CritterHolder.AttackTable.
 */
using System;
using System.Collections.Generic;

namespace norviNix
{
    public class CCritterTemplate
    {
        public List<string> PossibleAttacks = new List<string>();
        public List<Attack> TemplateAttacks = new List<Attack>();
        public List<string> AttackName = new List<string>();
        public int EvolvesIntoIndex;
        public string File;
        public string Name;
        public ElementTypes ElementType;
        public float BaseHealth;
        public float BaseDefence;
        public float BaseSpDefence;
        public float BaseSpeed;
        public ElementTypes Resistant;
        public ElementTypes Weakness;
        public int EvolvesAt;
        public int ZoneFound;
        public int Index;

        
        public CCritterTemplate() 
        {
            // Field initializers have already run, so PossibleAttacks is still an empty list here
            // and this call adds nothing; TemplateAttacks is filled only when the names are set
            // and this method is called again.
            SetupPossibleAttacks();
        }

        /// <summary>
        /// Appends without clearing TemplateAttacks, so a second call lists each attack a second
        /// time.
        /// </summary>
        public void SetupPossibleAttacks()
        {
            foreach (string s in PossibleAttacks)
            {
                // Every template holds the shared table entry, the same instance. An unknown name
                // throws KeyNotFoundException.
                TemplateAttacks.Add(CritterHolder.AttackTable[s]);
            }
        }
    }
}
