/*
 * Plays the paid highscore challenge from the main menu with pad One and checks that each run
 * fills the next row of the save data's table, with the waves sent as the score and pad One's
 * gamertag as the name, and that the gamertag reaches the saved file.
 */
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;
using static GameTests.GameHarness;

namespace GameTests
{
    public class HighscoreChalangeTests
    {
        /// <summary>Plays the challenge, sending the given waves, until its trees are harvested.</summary>
        static IEnumerable PlayChalange(int waves)
        {
            yield return Choose(MainMenu, "Highscore Chalange");
            yield return WaitForScene(Globe.Scene.HighscoreChalange);
            yield return 2;
            for (int i = 0; i < waves; i++)
            {
                yield return Tap(PlayerIndex.One, Buttons.X);
            }
            // Empties the trees by hand instead of waiting for waves to harvest them, so the
            // challenge can reach its game over screen.
            HarvestAllTrees();
            yield return WaitForScene(Globe.Scene.GameOver);
            yield return Tap(PlayerIndex.One, Buttons.Start);
            yield return WaitForScene(Globe.Scene.Highscore);
        }

        [Fact]
        public void EachChallengeWritesItsWaveAndPlayerOneAndShowsTheTable()
        {
            PlayPaid(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                // Row 0 already holds 27 before any challenge, so the first run is expected in row
                // 1 and the second in row 2.
                Assert.Equal(27, Globe.gSaveData.gScore[0]);
                yield return PlayChalange(1);
                Assert.Equal(1, Globe.gSaveData.gScore[1]);
                Assert.Equal("Player1", Globe.gSaveData.gNames[1]);
                // The save file lies inside the container folder named gSaveFile under the storage
                // root.
                Assert.Contains("<string>Player1</string>",
                    File.ReadAllText(Path.Combine(StorageDevice.RootFolder, Globe.gSaveFile, Globe.gSaveFileName)));
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
                yield return PlayChalange(0);
                Assert.Equal(0, Globe.gSaveData.gScore[2]);
                Assert.Equal("Player1", Globe.gSaveData.gNames[2]);
            }
        }
    }
}
