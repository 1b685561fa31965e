/*
 * Models one battling creature built from a template and a level. Its stats grow in a straight
 * line from the template's base values by its own SkillIncreaseBy rolls, and it keeps up to four
 * attack copies. The constructor rolls the growth, fills the starting attacks and then computes
 * stats; LevelUP repeats the attack fill and may open the evolve scene, and Evolve swaps the
 * template and recomputes. Hit and SpecialStatBoost change health, status and boosted stats during
 * a fight, and SetUpCritter resets those boosts. When all four slots are full, learning goes
 * through Globe.gWaiting and a chat prompt, and Update acts on the answer.
 */
using System;
using Microsoft.Xna.Framework;

namespace norviNix
{
    public class CCritter
    {
        private CCritterTemplate m_Template;
        private int m_Level;
        private string m_Name;
        /// <summary>
        /// Growth per level, rolled once in the constructor: X feeds health, Y defence and Z
        /// special defence, and all three feed speed in SetUpCritter.
        /// </summary>
        public Vector3 SkillIncreaseBy;
        public float CurrentXP;
        /// <summary>
        /// Copy of the attack offered when all four slots are full; Update passes it to
        /// CNewSkillScene.
        /// </summary>
        private Attack m_AttackToLearn;
        /// <summary>
        /// Amount paired with m_ExtraState: Hit sets a random count for most states and 9999 for
        /// poison, and Rest sets 2.
        /// </summary>
        private float m_ExtraStateValue;
        private ExtraDetails m_ExtraState;
        public float CurrentHealth;

        /// <summary>
        /// Set by LearnNewAbillity so that only this creature reacts in Update to the shared
        /// gResponce.
        /// </summary>
        private bool m_AwaitLearnResponce = false;
        private bool m_GainEXP = false;
        /// <summary>
        /// Set by LevelUP so AddPosibleAttacks announces a learnt attack; it is cleared after the
        /// first announcement, so each level-up gives at most one Learnt message.
        /// </summary>
        private bool m_LeveledUp = false;
        /// <summary>
        /// Boosted values: SetUpCritter sets them from the formulas and SpecialStatBoost raises
        /// them; Hit reads m_CurrentDefence.
        /// </summary>
        private float m_CurrentDefence;
        private float m_CurrentSPDefence;
        private float m_CurrentSpeed;
        /// <summary>
        /// Four move slots; null marks an empty slot, and AddPosibleAttacks fills the lowest empty
        /// one.
        /// </summary>
        public Attack[] CurrentAttacks = new Attack[4];

        /// <summary>
        /// Order matters: Template must be set before anything reads it, and Level before
        /// AddPosibleAttacks filters attacks by learn level.
        /// </summary>
        public CCritter(CCritterTemplate template, int iLevel)
        {
            Template = template;
            SkillIncreaseBy = new Vector3(Globe.gRandy.Next(1, 3),
                                          Globe.gRandy.Next(1, 4),
                                          Globe.gRandy.Next(1, 6));

            Level = iLevel;
            Name = template.Name;
            AddPosibleAttacks();
            SetUpCritter(true);

        }

        /// <summary>
        /// Leaves Template null, so SetUpCritter, the Get methods and Hit throw
        /// NullReferenceException until a template is assigned.
        /// </summary>
        public CCritter()
        {

        }

        /// <summary>
        /// Health, defence and special defence are base plus growth times (1 + Level); BaseHealth
        /// 20, X 2 and Level 5 give 20 + 2 × 6 = 32. Passing false keeps the current health and
        /// only resets the fight-boosted stats.
        /// </summary>
        public void SetUpCritter(Boolean bIncludeHealth)
        {
            if (bIncludeHealth)
            {
                CurrentHealth = Template.BaseHealth + SkillIncreaseBy.X * (1 + Level);
            }
            m_CurrentDefence = Template.BaseDefence + SkillIncreaseBy.Y * (1 + Level);
            m_CurrentSPDefence = Template.BaseSpDefence + SkillIncreaseBy.Z * (1 + Level);
            // Only Z is scaled by .3 here: with X 2, Y 3 and Z 5 at Level 5, speed gains (2 + 3 +
            // 1.5) × 6 = 39 over BaseSpeed.
            m_CurrentSpeed = Template.BaseSpeed + (SkillIncreaseBy.X + SkillIncreaseBy.Y + SkillIncreaseBy.Z * .3f) * (1 + Level);
        }


        public CCritterTemplate Template { get { return m_Template; } set { m_Template = value; } }
        public int Level { get { return m_Level; } set { m_Level = value; } }

        /// <summary>
        /// The chat line goes out on every call, but XP is added only while m_GainEXP is set; the
        /// level check runs either way.
        /// </summary>
        public void IncreaseXP(float fEXP)
        {
            SMessage sendMsg = new SMessage();
            sendMsg.sData = Name + "Gained " + fEXP + " EXP";
            Messanger.kMessanger.SendMessage(Globe.gChatUID, sendMsg);
            if (m_GainEXP)
            {
                CurrentXP += fEXP;
            }
            // LevelUP zeroes CurrentXP, so XP above the threshold does not carry over.
            if (CurrentXP >= XPTillNextLevel())
            {
                LevelUP();
            }
        }

        /// <summary>
        /// Straight-line threshold: a Level 4 creature needs (4 + 1) × 3 = 15 XP.
        /// </summary>
        public float XPTillNextLevel()
        {
            return (Level + 1) * 3;
        }

        public Boolean GetAbleToGainEXP()
        {
            return m_GainEXP;
        }

        public void SetGainEXP(Boolean bEXP)
        {
            m_GainEXP = bEXP;
        }

        /// <summary>
        /// Walks the template's attack names, which are also the AttackTable keys. For each one
        /// learnable at or below the current level, it skips the name if a slot already holds it or
        /// copies it into the first empty slot. If all four slots are full, it looks for attacks
        /// learnt exactly at this level and offers them through LearnNewAbillity.
        /// </summary>
        private void AddPosibleAttacks()
        {
            // Load in starting attacks
            for (int i = 0; i < Template.PossibleAttacks.Count; i++)
            {
                if (CritterHolder.AttackTable[Template.PossibleAttacks[i]].AttackLevelLearnt <= Level)
                {
                    // True once the attack is already known or has just been stored; false after
                    // the loops means no free slot was found.
                    Boolean bCanLearn = false;
                    for (int j = 0; j < 4; j++)
                    {
                        if (CurrentAttacks[j] != null)
                        {
                            if (CurrentAttacks[j].AttackName == Template.PossibleAttacks[i])
                            {
                                bCanLearn = true;
                                break;
                            }
                        }
                    }
                    // A known attack is not learnt a second time.
                    for (int j = 0; j < 4 && !bCanLearn; j++)
                    {
                        if (CurrentAttacks[j] == null)
                        {
                            // Each creature learns its own copy, which its boosts change.
                            CurrentAttacks[j] = CritterHolder.AttackTable[Template.PossibleAttacks[i]].Copy();
                            if (m_LeveledUp)
                            {
                                SMessage sendMsg = new SMessage();
                                sendMsg.sData = "Learnt\n" + CurrentAttacks[j].AttackName;
                                Messanger.kMessanger.SendMessage(Globe.gChatUID, sendMsg);
                                m_LeveledUp = false; ;
                            }
                            bCanLearn = true;
                            break;
                        }

                    }
                    if (!bCanLearn)
                    {
                        // Each attack whose learn level equals Level replaces m_AttackToLearn and
                        // sends the prompt again, so the last match in template order is the one
                        // Update uses.
                        for (int j = 0; j < Template.PossibleAttacks.Count; j++)
                        {
                            Attack attack = CritterHolder.AttackTable[Template.PossibleAttacks[j]];

                            if (attack.AttackLevelLearnt == Level)
                            {
                                m_AttackToLearn = attack.Copy();
                                LearnNewAbillity();
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the shared wait flag and this creature's own flag before posting the prompt, so
        /// Update can open the skill scene once the answer arrives.
        /// </summary>
        private void LearnNewAbillity()
        {


            SMessage sendMsg = new SMessage();
            sendMsg.sData = "Learn new Abillity\n" + m_AttackToLearn.AttackName;
            Globe.gWaiting = true;
            m_AwaitLearnResponce = true;
            Messanger.kMessanger.SendMessage(Globe.gChatUID, sendMsg);

        }

        public float GetExtraValue()
        {
            return m_ExtraStateValue;
        }
        public void SetExtraValue(float fExtraStateValue)
        {
            m_ExtraStateValue = fExtraStateValue;
        }

        public ExtraDetails GetExtraState()
        {
            return m_ExtraState;
        }
        public void SetExtraState(ExtraDetails eExtraState)
        {
            m_ExtraState = eExtraState;
        }



        /// <summary>
        /// Only an answer of 1 opens CNewSkillScene with the offered attack, and only while this
        /// creature awaits a learn answer; other answers do nothing here.
        /// </summary>
        public void Update(GameTime updateTime)
        {
            if (Globe.gWaiting)
            {
                if (Globe.gResponce == 1 && m_AwaitLearnResponce)
                {
                    Globe.gCritterScreen = new CNewSkillScene(this, m_AttackToLearn);
                    Globe.gCurrentState = Globe.Scene.CritterSwitch;
                }
            }
        }

        /// <summary>
        /// Level, XP, growth rolls and attacks stay the same; only the template, the name and all
        /// stats, health included, change.
        /// </summary>
        public void Evolve()
        {
            Template = Globe.gEntMan.CreateCrittermonTemplate(Template.EvolvesIntoIndex);
            Name = Template.Name;
            SetUpCritter(true);
        }
        /// <summary>
        /// Capped at 99, where a call does nothing. Each level-up that leaves Level at or above the
        /// template's EvolvesAt opens the evolve scene.
        /// </summary>
        public void LevelUP()
        {
            if (Level < 99)
            {
                Level++;
                CurrentXP = 0;
                m_LeveledUp = true;
                AddPosibleAttacks();
                if (Level >= Template.EvolvesAt)
                {
                    Globe.gEvolve = new CEvolve();
                    Globe.SetState(Globe.Scene.Evolve);
                }
            }
        }

        public void DecreaseHealth(float fDmg)
        {
            CurrentHealth -= fDmg;
        }

        /// <summary>
        /// Damage uses the attacker's level and this creature's current, boosted defence, and the
        /// attack's AttackDMG enters twice (a × d). Example: level 10, AttackDMG 40, defence 20,
        /// neutral type, roll 217 gives (6 × 1600 / 20) / 50 + 2 = 11.6. Times 217/255 that is
        /// about 9.87, so 9 is removed and returned.
        /// </summary>
        public float Hit(int iAttackerLevel, Attack attack)
        {
            float type1 = 1;

            // Type modifiers
            if (attack.AttackType == Template.Weakness)
            {
                type1 = 2.0f;
            }
            // Checked after the weakness test, so a type listed as both ends at 0.5.
            if (attack.AttackType == Template.Resistant)
            {
                type1 = .5f;
            }

            float level = iAttackerLevel;
            float a = attack.AttackDMG;
            float d = attack.AttackDMG;
            float defence = GetDefence();
            float mod1 = 1.0f;

            float mod2 = type1;

            float mod3 = Globe.gRandy.Next(217, 255);

            // The random factor (217-254)/255 and the type multiplier scale the whole damage, the
            // level and power term as well as the added 2.
            float dmg = ((((2.0f * level / 5.0f + 2) * (a * d) / defence) / 50) + 2) * mod1 * mod2 * (mod3 / 255);
            // The floor of 1 is applied before truncation, so a hit always removes at least 1
            // health.
            if (dmg < 1)
            {
                dmg = 1;
            }
            // A status effect lands on a creature that has none yet.
            if (m_ExtraState == ExtraDetails.None)
            {
                switch (attack.AttackExtraType)
                {
                    case ExtraDetails.Stun:
                        m_ExtraStateValue = Globe.gRandy.Next(1, 6);
                        m_ExtraState = ExtraDetails.Stun;
                        Globe.gSoundManager.PlaySound(Globe.Sounds.mutantdie.ToString());
                        break;
                    case ExtraDetails.Burn:
                        m_ExtraStateValue = Globe.gRandy.Next(1, 6);
                        m_ExtraState = ExtraDetails.Burn;
                        Globe.gSoundManager.PlaySound(Globe.Sounds.FlameThrower2.ToString());
                        break;
                    case ExtraDetails.Poision:
                        m_ExtraStateValue = 9999;
                        m_ExtraState = ExtraDetails.Poision;
                        break;
                    case ExtraDetails.Sleep:
                        m_ExtraStateValue = Globe.gRandy.Next(1, 3);
                        m_ExtraState = ExtraDetails.Sleep;
                        Globe.gSoundManager.PlaySound(Globe.Sounds.sleep.ToString());
                        break;
                    case ExtraDetails.Confusion:
                        m_ExtraStateValue = Globe.gRandy.Next(1, 6);
                        m_ExtraState = ExtraDetails.Confusion;
                        break;
                }
            }
            else
            {
                // A creature already under a status keeps it; only a sound plays.
                Globe.gSoundManager.PlaySound(Globe.Sounds.eating.ToString());
            }


            CurrentHealth -= (int)dmg;

            return (int)dmg;
        }

        /// <summary>
        /// Applies the attack's extra effect to this creature or to the attack object itself. It
        /// returns AttackExtraDetails for every type, including types not listed here. Defence
        /// rises by twice the amount, and the speed and defence boosts last until SetUpCritter
        /// recomputes them.
        /// </summary>
        public float SpecialStatBoost(Attack attack)
        {
            switch (attack.AttackExtraType)
            {
                case ExtraDetails.IncreaseSpeed:
                    Globe.gSoundManager.PlaySound(Globe.Sounds.cry02.ToString());
                    m_CurrentSpeed += attack.AttackExtraDetails;
                    break;
                case ExtraDetails.IncreaseSpDMG:
                    Globe.gSoundManager.PlaySound(Globe.Sounds.cry02 .ToString());
                    // This changes the creature's own copy of the attack, not the attack table's.
                    attack.SPAttackDMG += attack.AttackExtraDetails;
                    break;
                case ExtraDetails.IncreaseDMG:
                    Globe.gSoundManager.PlaySound(Globe.Sounds.cry02.ToString());
                    attack.AttackDMG += attack.AttackExtraDetails;
                    break;
                case ExtraDetails.IncreaseDefence:
                    Globe.gSoundManager.PlaySound(Globe.Sounds.cry01.ToString());
                    m_CurrentDefence += attack.AttackExtraDetails * 2;
                    break;
                case ExtraDetails.Heal:
                    Globe.gSoundManager.PlaySound(Globe.Sounds.cry02.ToString());
                    // Rest also puts the user to sleep with value 2 before healing.
                    if (attack.AttackName == "Rest")
                    {
                        m_ExtraState = ExtraDetails.Sleep;
                        m_ExtraStateValue = 2;
                    }
                    // Healing is clamped to GetMaxHealth.
                    if (CurrentHealth + attack.AttackExtraDetails > GetMaxHealth())
                    {
                        CurrentHealth = GetMaxHealth();
                    }
                    else
                    {
                        CurrentHealth += attack.AttackExtraDetails;
                    }
                    break;
            }
            return attack.AttackExtraDetails;



        }


        /// <summary>
        /// Same formula as SetUpCritter, recomputed from the template and level without fight
        /// boosts.
        /// </summary>
        public float GetMaxHealth()
        {
            return Template.BaseHealth + SkillIncreaseBy.X * (1 + Level);

        }

        public float GetMaxDefence()
        {
            return Template.BaseDefence + SkillIncreaseBy.Y * (1 + Level);
        }

        public float GetDefence()
        {
            return m_CurrentDefence;
        }
        public float GetSPMaxDefence()
        {
            return Template.BaseSpDefence + SkillIncreaseBy.Z * (1 + Level);
        }
        public float GetSPDefence()
        {
            return m_CurrentSPDefence;
        }
        /// <summary>
        /// Uses only the Y growth, so it differs from the speed SetUpCritter stores; BaseSpeed 10,
        /// Y 3 and Level 5 give 28 here. CWildFight compares these values to decide who moves
        /// first.
        /// </summary>
        public float GetMaxSpeed()
        {
            return Template.BaseSpeed + SkillIncreaseBy.Y * (1 + Level);
        }
        public float GetSpeed()
        {
            return m_CurrentSpeed;
        }


        public string Name { get { return m_Name; } set { m_Name = value; } }
    }
}
