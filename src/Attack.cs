namespace norviNix
{
    /// <summary>
    /// Data record for a single attack, with fields matching those read from the attack table.
    /// </summary>
    public class Attack
    {
        public string AttackName;
        public int AttackLevelLearnt;
        public ElementTypes AttackType;
        
        public float AttackDMG;
        public float SPAttackDMG;
        public float AttackSpeed;
        public float AttackHitChance;
        public ExtraDetails AttackExtraType;
        public float AttackExtraDetails;
    
        public Attack()
        {
        }

        /// <summary>
        /// A copy of its own, for a creature that learns the attack.
        /// </summary>
        public Attack Copy()
        {
            return (Attack)MemberwiseClone();
        }
    }
}
