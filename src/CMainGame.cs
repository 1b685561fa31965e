/*
 * Runs one frame of the main game. It updates every entity, refreshes the gPlayers table from the
 * entity manager, and then checks for a win or a loss. A win happens in MainGame when
 * Globe.GetEnemyBases() is at most 0: it may unlock the next level, saves outside trial mode and
 * moves to LevelSelect. A loss is tied to the shared resource list being empty. In a highscore
 * challenge a loss files gWave into the saved top ten, saves, and moves to GameOver.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace norviNix
{
    public class CMainGame
    {
        public int GetCurrentLevel()
        {
            return m_CurrentLevel;
        }
        public void SetCurrentLevel(int iLevel)
        {
            m_CurrentLevel = iLevel;

        }
        public void Update(GameTime updateTime)
        {
            Globe.gEntMan.UpdateAllEnts(updateTime);


            for (int i = 0; i < Globe.gNextPlayer; i++)
            {
                string sTempName = "Player" + i.ToString();
                // Slots are looked up by the name PlayerN each frame, so a slot picks up whatever
                // entity has that name now.
                Globe.gPlayers[i] = (CPlayer)Globe.gEntMan.GetEnt(sTempName);
            }
            int iCountPlayers = 0;
            // iCountPlayers stays 0 unless the resource list is empty, and then it equals
            // gNextPlayer, so the loss test below is driven by an empty list. With gNextPlayer at
            // 0 the two are equal either way.
            if (LevelHolderAndLoader.gResourceUIDs.Count <= 0) 
            {
                iCountPlayers = Globe.gNextPlayer;
            }

            if (Globe.gCurrentState == Globe.Scene.MainGame)
            {
                if (Globe.GetEnemyBases() <= 0)
                {
                    Globe.gSplashScreen.SetSplashScreen("Backgrounds/BloodcompleteV2", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.0f), false, "You WIn!\nPress Start");
                    // The next level unlocks only when the level just won is the highest one
                    // unlocked, so replaying an earlier level unlocks nothing.
                    if (Globe.gCurrentLevel == Globe.gLevelsUnlocked)
                    {
                        Globe.gLevelsUnlocked++;
                    }
                    if (!Guide.IsTrialMode)
                    {
                        Globe.DoSave();
                    }
                    Globe.gCurrentState = Globe.Scene.LevelSelect;
                }                
            }
            // Only a game still in play is lost: a level won on this frame has left it already.
            if (iCountPlayers == Globe.gNextPlayer &&
                (Globe.gCurrentState == Globe.Scene.MainGame || Globe.gCurrentState == Globe.Scene.HighscoreChalange))
            {
                if (Globe.gCurrentState == Globe.Scene.MainGame)
                {
                    Globe.gSplashScreen.SetSplashScreen("Backgrounds/BloodcompleteV2", Globe.Scene.MainMenu, TimeSpan.FromSeconds(0.0f), false, "Game Over\nPress Start");
                }
                else if (Globe.gCurrentState == Globe.Scene.HighscoreChalange)
                {
                    // Writes gWave into the first of the 10 slots whose score is not greater than
                    // it, shifting that slot and the ones below it down one; the last drops off.
                    // If every slot is higher, nothing is recorded.
                    for (int i = 0; i < 10; i++)
                    {
                        // Example with scores 10, 8, 5 and gWave 8: slot 0 is passed over because
                        // 10 is greater. Slot 1 holds 8, which is not greater, so the new 8 goes
                        // there and the older 8 moves down to slot 2.
                        if (!(Globe.gSaveData.gScore[i] > gWave))
                        {
                            for (int j = 9; j > i; j--)
                            {
                                Globe.gSaveData.gScore[j] = Globe.gSaveData.gScore[j - 1];
                                Globe.gSaveData.gNames[j] = Globe.gSaveData.gNames[j - 1];
                            }
                            Globe.gSaveData.gScore[i] = gWave;
                            // The name is player one's, who played; if that gamer is null, the
                            // slot keeps its old name.
                            if (Globe.gGamer[0] != null)
                            {
                                Globe.gSaveData.gNames[i] = Globe.gGamer[0].Gamertag;
                            }
                            break;
                        }
                    }

                    Globe.DoSave();
                    Globe.gSplashScreen.SetSplashScreen("Backgrounds/BloodcompleteV2", Globe.Scene.Highscore, TimeSpan.FromSeconds(0.0f), false, "Game Over\nPress Start");
                }
                Globe.gCurrentState = Globe.Scene.GameOver;
            }
        }
        /// <summary>
        /// Read and written only through GetCurrentLevel and SetCurrentLevel; Update compares
        /// Globe.gCurrentLevel instead.
        /// </summary>
        private int m_CurrentLevel;
        /// <summary>
        /// Static, and read here as the score a highscore challenge reached; this class never
        /// writes it.
        /// </summary>
        public static int gWave;
        
    }
}
