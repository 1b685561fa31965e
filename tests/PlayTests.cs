using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;
using static GameTests.GameHarness;

namespace GameTests
{
    public class PlayTests
    {
        [Fact]
        public void TowersArePlacedUpgradedAndSoldForHalf()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CPlayer player = Globe.gPlayers[0];
                Assert.Equal(505, player.GetCash());
                yield return Tap(PlayerIndex.One, Buttons.B);
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.A);
                CTowerBase tower = Entities<CTowerBase>().Single();
                Assert.Equal(Cell(4, 6), tower.GetPosition());
                Assert.Equal(475, player.GetCash());
                yield return Tap(PlayerIndex.One, Buttons.Y);
                Assert.Equal(1, tower.GetLevel());
                Assert.Equal(425, player.GetCash());
                yield return Step(PlayerIndex.One, -Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.B);
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                Assert.Single(Entities<CTowerBase>());
                Assert.Equal(425, player.GetCash());
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.B);
                Assert.Empty(Entities<CTowerBase>());
                Assert.Equal(450, player.GetCash());
            }
        }

        [Fact]
        public void AZombieKilledByATowerPaysItsCashDrop()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CPlayer player = Globe.gPlayers[0];
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.A);
                Assert.Equal(205, player.GetCash());
                yield return Tap(PlayerIndex.One, Buttons.X);
                yield return WaitFor(() => Entities<CZombie>().Count > 0, "a zombie");
                CZombie zombie = Entities<CZombie>().First();
                float drop = Field<ZombieTemplate>(zombie, "m_Template").m_CashDrop;
                yield return WaitFor(() => Globe.gEntMan.GetEnt(zombie.GetUID()) == null, "the zombie's death", 60 * 30);
                yield return 2;
                Assert.True(player.GetCash() >= 205 + drop, "the kill paid nothing");
            }
        }

        [Fact]
        public void ASpentEnemyBaseWinsTheLevelAndSavesWhenPaid()
        {
            PlayPaid(Script);
            Assert.Contains("<gLevelsUnlocked>2</gLevelsUnlocked>",
                File.ReadAllText(Path.Combine(StorageDevice.RootFolder, Globe.gSaveFile, Globe.gSaveFileName)));
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CBase enemyBase = (CBase)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single());
                SetField(enemyBase, "m_Resource", 0f);
                yield return WaitForScene(Globe.Scene.LevelSelect);
                Assert.Equal(2, Globe.gLevelsUnlocked);
            }
        }

        [Fact]
        public void HarvestedTreesEndTheGameAndStartGoesToTheMenu()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                HarvestAllTrees();
                yield return WaitForScene(Globe.Scene.GameOver);
                Assert.Equal("Game Over\nPress Start", Field<string>(Globe.gSplashScreen, "m_MessageDisplay"));
                yield return Tap(PlayerIndex.One, Buttons.Start);
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
        }

        [Fact]
        public void StartPausesWithResumeVolumeAndMenu()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                yield return Tap(PlayerIndex.One, Buttons.Start);
                Assert.Equal(Globe.Scene.Paused, Globe.gCurrentState);
                yield return Choose(Game1.iSubMenu, "Resume");
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                yield return Tap(PlayerIndex.One, Buttons.Start);
                yield return Choose(Game1.iSubMenu, "Toggle Volume");
                Assert.Equal(0.9f, Globe.gVolume, 3);
                yield return Choose(Game1.iSubMenu, "Menu");
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
        }

        [Fact]
        public void TwoPadsPlayWithACursorEach()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1, 2);
                Assert.NotNull(Globe.gPlayers[0]);
                Assert.NotNull(Globe.gPlayers[1]);
                yield return Step(PlayerIndex.Two, Vector2.UnitX);
                Assert.Equal(Cell(4, 7), Globe.gPlayers[0].GetPosition());
                Assert.True(Globe.gPlayers[1].GetPosition().X > Cell(4, 7).X + 40);
            }
        }
    }
}
