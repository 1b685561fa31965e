/*
 * Wild-encounter fight built on CFightBase. It places one wild critter in hostile slot 0, relabels
 * option 1 as Flee, and gives the first move to the critter with the higher max speed. Update
 * checks for the wild critter's defeat before the base fight logic runs, and CritterDefeated
 * awards random XP, saves and returns to the main game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;


namespace norviNix
{
    public class CWildFight : CFightBase
    {

        #region METHODS


        public CWildFight(CCritter wildCrit)
            : base()
        {

            m_CurrentHostileCritter = 0;
            m_HostileCritters[0] = wildCrit;
            m_HostileCritters[0].SetUpCritter(true);

            m_Options[1] = "Flee";

            m_FightType = eFightType.Wild;

            // On a tie the wild critter moves first; GetMaxSpeed ignores in-fight boosts.
            if (m_PlayerCritter.GetMaxSpeed() > m_HostileCritters[0].GetMaxSpeed())
            {
                m_PlayerTurn = true;
            }
            else
            {
                m_PlayerTurn = false;
            }
            SetupPlayerCritterCount();
            SetupHostileAttackCount();

        }

        protected override void SelectOptionOver()
        {
            int iRand;


            switch (m_OptionSelected)
            {


                case 1:
                    // Fleeing succeeds on an even roll below the player critter's level. Against a
                    // level-5 wild critter the roll is Next(0, 10), and a level-4 player critter
                    // escapes on 0 or 2. A failed attempt hands the turn over.
                    iRand = Globe.gRandy.Next(0, m_HostileCritters[m_CurrentHostileCritter].Level * 2);

                    if (iRand % 2 == 0 && iRand < m_PlayerCritter.Level)
                    {
                        m_Msg.sData = "Able to flee";
                        Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                        Globe.gCurrentState = Globe.Scene.MainGame;
                    }
                    else
                    {
                        m_PlayerTurn = false;

                        m_Msg.sData = "Unable to flee";
                        Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                    }
                    break;
                default:
                    break;

            }

            
            // Runs for every option, Flee included, after the handling above.
            base.SelectOptionOver();

        }

        protected override void CritterDefeated()
        {
            m_Msg.eType = EMessageType.Msg_CantFight;
            Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);

            // XP is rolled between half the player critter's level and the sum of both levels:
            // levels 6 and 4 give Next(3, 10).
            int lowerBound = m_PlayerCritter.Level / 2;
            int upperBound = m_PlayerCritter.Level + m_HostileCritters[0].Level;

            float fEXP = Globe.gRandy.Next(lowerBound, upperBound);

            if (m_PlayerCritter.CurrentHealth >= 0)
            {
                m_Msg.sData = m_HostileCritters[0].Name + " Is defeated!\n ";
                // IncreaseXP always posts its own chat line but adds the XP only while the
                // critter's gain flag is set.
                Globe.gSaveData.Critter.IncreaseXP(fEXP);


                m_Msg.sData  += Globe.gSaveData.Critter.Name + "Gaind: " + fEXP + " exp\n";
                Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                m_Msg.fData = fEXP;
                Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);

                // The same m_Msg object is retyped after the chat and EXP sends.
                m_Msg.eType = EMessageType.Msg_Deactivate;
                Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);
            }
            Globe.gSoundManager.PlaySong(Globe.Sounds.theme1ccby3.ToString());
            Globe.DoSave();
            Globe.gCurrentState = Globe.Scene.MainGame;
        }
        public override void Update(GameTime UpdateTime)
        {
            // Checked before base.Update, so a defeat is handled in the same frame it is seen.
            if (m_HostileCritters[m_CurrentHostileCritter].CurrentHealth <= 0)
            {
                CritterDefeated();
            }


            base.Update(UpdateTime);
        }
        #endregion
    }
}
