/*
 * Drives the game through scripted controller input to check tower placement, upgrades and sales,
 * zombie kills, elemental and freeze effects, and the win, loss, pause and two-pad flows. Each
 * test passes a local iterator to Play, or PlayPaid for the save check. The iterator yields
 * harness steps such as StartLevel, Tap, Step, WaitFor and WaitForScene, or a bare count. Between
 * yields it asserts on the shared Globe state. Private fields are read and written through Field
 * and SetField to set up cases that input alone would reach slowly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
                // Player one starts with 505 cash, and the cursor starts on Cell(4, 7), as the
                // two-pad test checks.
                yield return StartLevel(1);
                CPlayer player = Globe.gPlayers[0];
                Assert.Equal(505, player.GetCash());
                // B on a cell with no tower neither leaves the game nor changes anything.
                yield return Tap(PlayerIndex.One, Buttons.B);
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                // One UnitY step moves the cursor onto Cell(4, 6), where A then places the default
                // tower for 30 (505 to 475).
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.A);
                CTowerBase tower = Entities<CTowerBase>().Single();
                Assert.Equal(Cell(4, 6), tower.GetPosition());
                Assert.Equal(475, player.GetCash());
                // Y upgrades the tower under the cursor from level 0 to 1 for 50 (475 to 425).
                yield return Tap(PlayerIndex.One, Buttons.Y);
                Assert.Equal(1, tower.GetLevel());
                Assert.Equal(425, player.GetCash());
                // Back on the empty spawn cell, B must not sell the tower one cell away, so the
                // count and cash stay as they were.
                yield return Step(PlayerIndex.One, -Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.B);
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                Assert.Single(Entities<CTowerBase>());
                Assert.Equal(425, player.GetCash());
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                // Selling the level 1 tower returns 25 (425 to 450).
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
                // Two RightShoulder taps move the tower selection to Flame, which costs 300 (505
                // to 205).
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                Assert.StartsWith("Flame\n", player.GetTowerDetail());
                yield return Tap(PlayerIndex.One, Buttons.A);
                Assert.Equal(205, player.GetCash());
                // X is the press after which the tests wait for zombies to appear.
                yield return Tap(PlayerIndex.One, Buttons.X);
                yield return WaitFor(() => Entities<CZombie>().Count > 0, "a zombie");
                CZombie zombie = Entities<CZombie>().First();
                // The drop is read from the zombie's template before it dies, while the object is
                // still reachable.
                float drop = Field<ZombieTemplate>(zombie, "m_Template").m_CashDrop;
                // Death is detected by the entity manager no longer returning the UID, not by the
                // held CZombie reference.
                yield return WaitFor(() => Globe.gEntMan.GetEnt(zombie.GetUID()) == null, "the zombie's death", 60 * 30);
                yield return 2;
                // The check uses >= because other kills in the same span may also have paid.
                Assert.True(player.GetCash() >= 205 + drop, "the kill paid nothing");
            }
        }

        [Fact]
        public void ASniperUpgradedToItsTopLevelReachesFurther()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CPlayer player = Globe.gPlayers[0];
                // The extra 5000 cash makes all four upgrades affordable, so none of the Y taps is
                // refused for cash.
                player.IncreaseCash(5000);
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                // One RightShoulder tap selects the sniper, the tower after the default in the
                // cycle that reaches Flame on the second tap.
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.A);
                CTowerBase sniper = Entities<CTowerBase>().Single();
                for (int level = 1; level <= 4; level++)
                {
                    yield return Tap(PlayerIndex.One, Buttons.Y);
                }
                Assert.Equal(4, sniper.GetLevel());
                // The range is compared through the template, level 4 against level 3, so the test
                // does not depend on the tower's current target.
                TowerTemplate template = Field<TowerTemplate>(sniper, "m_Template");
                Assert.True(template.GetRange(4) > template.GetRange(3), "the top level shortened the range");
            }
        }

        [Fact]
        public void AnElementalTowerFiresPastAZombieItHasAffected()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                yield return Step(PlayerIndex.One, Vector2.UnitY);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                yield return Tap(PlayerIndex.One, Buttons.A);
                CTowerBase flamer = Entities<CTowerBase>().Single();
                yield return Tap(PlayerIndex.One, Buttons.X);
                CBase enemyBase = (CBase)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single());
                // This is the base's own list, not a copy, so the WaitFor lambda sees zombies as
                // they spawn.
                List<int> units = Field<List<int>>(enemyBase, "m_UnitUIDS");
                yield return WaitFor(() => units.Count(uid => Globe.gEntMan.GetEnt(uid) != null) >= 2, "two zombies");
                CZombie burning = (CZombie)Globe.gEntMan.GetEnt(units[0]), next = (CZombie)Globe.gEntMan.GetEnt(units[1]);
                // The first zombie is marked as burning, with a 30-second element ticker, so it
                // stays affected for the whole loop.
                SetField(burning, "m_Burnt", true);
                SetField(burning, "m_ElementTicker", TimeSpan.FromSeconds(30));
                // Both zombies are pinned again on every frame, 8 units right of and 8 units below
                // the flamer, for up to 60 frames. This keeps both in range while the burning one
                // sits first in the list, and the loop ends early once the second is burnt.
                for (int frame = 0; frame < 60 && !next.GetBurnt(); frame++)
                {
                    SetField(burning, "m_Position", flamer.GetPosition() + new Vector2(8, 0));
                    SetField(next, "m_Position", flamer.GetPosition() + new Vector2(0, 8));
                    yield return 1;
                }
                Assert.True(next.GetBurnt(), "the tower stopped at the zombie already burning");
            }
        }

        [Fact]
        public void AZombieFrozenTwiceWalksAgainWhenTheFreezeEnds()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                yield return Tap(PlayerIndex.One, Buttons.X);
                yield return WaitFor(() => Entities<CZombie>().Count > 0, "a zombie");
                CZombie zombie = Entities<CZombie>().First();
                float speed = Field<float>(zombie, "m_Speed");
                // A 0.25-second freeze is sent straight through the messenger, with no freeze
                // tower involved.
                SMessage freeze = new SMessage { eType = EMessageType.Msg_FreezeHit, tTimeData = TimeSpan.FromSeconds(0.25) };
                Messanger.kMessanger.SendMessage(zombie.GetUID(), freeze);
                yield return 3;
                // Three yields later the zombie is frozen, with its speed at 0.
                Assert.Equal(0f, Field<float>(zombie, "m_Speed"));
                // The second freeze arrives while the zombie is already frozen. After the thaw its
                // speed must equal the value read before the first freeze, not the 0 seen while
                // frozen.
                Messanger.kMessanger.SendMessage(zombie.GetUID(), freeze);
                yield return 30;
                Assert.False(zombie.GetFrozen());
                Assert.Equal(speed, Field<float>(zombie, "m_Speed"));
            }
        }

        [Fact]
        public void ASpentEnemyBaseWinsTheLevelAndSavesWhenPaid()
        {
            // PlayPaid is used here because the test then reads the save file. The file path
            // combines StorageDevice.RootFolder, the save folder and the file name.
            PlayPaid(Script);
            Assert.Contains("<gLevelsUnlocked>2</gLevelsUnlocked>",
                File.ReadAllText(Path.Combine(StorageDevice.RootFolder, Globe.gSaveFile, Globe.gSaveFileName)));
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CBase enemyBase = (CBase)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single());
                // Emptying the only enemy base's resource is what ends the level and moves the
                // scene to LevelSelect with two levels unlocked.
                SetField(enemyBase, "m_Resource", 0f);
                yield return WaitForScene(Globe.Scene.LevelSelect);
                Assert.Equal(2, Globe.gLevelsUnlocked);
            }
        }

        [Fact]
        public void ASpentBaseDoesNotWinWhileAnotherBaseStands()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                CBase spent = (CBase)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single());
                // A second base, placed as the map loader places one.
                Globe.IncreaseEnemyBaseCount();
                // The UID is added to gBaseUIDs after the count is raised, so the count and the
                // list agree before the spent base is checked.
                LevelHolderAndLoader.gBaseUIDs.Add(Globe.gEntMan.CreateBaseEntity("Base", "Base", Cell(8, 2), 0.9f, new Vector2(6, 0), 1));
                SetField(spent, "m_Resource", 0f);
                // After 30 yields the game is still running, and the enemy base count has dropped
                // from 2 to 1 for the spent base only.
                yield return 30;
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                Assert.Equal(1, Globe.GetEnemyBases());
            }
        }

        [Fact]
        public void HarvestedTreesEndTheGameAndStartGoesToTheMenu()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                // HarvestAllTrees empties the resources, which is what leads to the GameOver
                // scene.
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
                // Choose picks an entry of Game1.iSubMenu by its label. Resume returns to
                // MainGame.
                yield return Choose(Game1.iSubMenu, "Resume");
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
                yield return Tap(PlayerIndex.One, Buttons.Start);
                yield return Choose(Game1.iSubMenu, "Toggle Volume");
                // The third argument is the decimal precision, so the volume must be 0.9 to three
                // places after one toggle.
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
                // The second argument to StartLevel asks for two players, and each gets its own
                // CPlayer in gPlayers.
                yield return StartLevel(1, 2);
                Assert.NotNull(Globe.gPlayers[0]);
                Assert.NotNull(Globe.gPlayers[1]);
                yield return Step(PlayerIndex.Two, Vector2.UnitX);
                Assert.Equal(Cell(4, 7), Globe.gPlayers[0].GetPosition());
                // Only pad two moved. Player one stays on Cell(4, 7), and player two ends more
                // than 40 units to its right.
                Assert.True(Globe.gPlayers[1].GetPosition().X > Cell(4, 7).X + 40);
                // A held button is one press in the menus, with the other pad idle.
                yield return Tap(PlayerIndex.One, Buttons.Start);
                yield return Choose(Game1.iSubMenu, "Toggle Volume");
                Assert.Equal(0.9f, Globe.gVolume, 3);
            }
        }
    }
}
