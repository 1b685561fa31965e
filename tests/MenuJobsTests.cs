/*
 * Drives the main menu and its screens with the virtual pads and reads the game's state back
 * through Globe and private fields. The tests cover joining and leaving slots, moving the
 * selection, browsing tower cards and zombie types, and opening and leaving screens. They also
 * cover the trial and purchase rules, exiting, the error screen for a missing text file, and a
 * skin saved in one paid game and read back in the next.
 */
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using norviNix.Stubs;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;
using static GameTests.GameHarness;

namespace GameTests
{
    public class MenuJobsTests
    {
        [Fact]
        public void StartOpensTheTrialMainMenu()
        {
            Play(Script);
            IEnumerable Script()
            {
                // Waits without joining any pad, so both gamer slots are still empty and the menu
                // shows the trial entries, Purchase Game! among them.
                yield return 10;
                Assert.Equal(Globe.Scene.MainMenu, Globe.gCurrentState);
                Assert.True(Guide.IsTrialMode);
                Assert.Null(Globe.gGamer[0]);
                Assert.Null(Globe.gGamer[1]);
                Assert.Equal(new[] { "Start", "Highscore", "Purchase Game!", "Tower Details", "Zombie Details", "Credits", "Exit" },
                    Entries(MainMenu));
            }
        }

        [Fact]
        public void StartJoinsTheFirstFreeSlotAndBackLeavesIt()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                Assert.Equal("Player1", Globe.gGamer[0].Gamertag);
                Assert.NotNull(Globe.gStorageDevice);
                yield return Join(PlayerIndex.Two);
                Assert.Equal("Player2", Globe.gGamer[1].Gamertag);
                Assert.Equal(2, Globe.gNextPlayer);
                // Waits 30 frames after the second join, as Join does before its Start. Back on
                // pad Two should then empty slot 1 and lower gNextPlayer from 2 to 1, while slot 0
                // keeps Player1.
                yield return 30;
                yield return Tap(PlayerIndex.Two, Buttons.Back);
                Assert.Null(Globe.gGamer[1]);
                Assert.Equal(1, Globe.gNextPlayer);
                Assert.Equal("Player1", Globe.gGamer[0].Gamertag);
            }
        }

        [Fact]
        public void StickAndDPadMoveTheSelectionAndStopAtTheEnds()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                // Two DPad-down taps from entry 0 land on 2, and one up tap returns to 1, one step
                // a tap.
                yield return Tap(PlayerIndex.One, Buttons.DPadDown);
                yield return Tap(PlayerIndex.One, Buttons.DPadDown);
                Assert.Equal(2, Selected(MainMenu));
                yield return Tap(PlayerIndex.One, Buttons.DPadUp);
                Assert.Equal(1, Selected(MainMenu));
                // A stick Y of -1 is down. Held for 120 frames, it should pass all seven entries
                // and stop on the last, index 6, rather than wrap to 0; held up, it stops on index
                // 0.
                VirtualGamePads.SetLeftStick(PlayerIndex.One, new Vector2(0, -1));
                yield return 120;
                Assert.Equal(6, Selected(MainMenu));
                VirtualGamePads.SetLeftStick(PlayerIndex.One, new Vector2(0, 1));
                yield return 120;
                VirtualGamePads.SetLeftStick(PlayerIndex.One, Vector2.Zero);
                Assert.Equal(0, Selected(MainMenu));
            }
        }
        [Fact]
        public void TowerDetailsBrowsesTheCardsAndBGoesBack()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Tower Details");
                yield return WaitForScene(Globe.Scene.TowerDetails);
                yield return 5;
                CTowerCards cards = Field<CTowerCards>(Current, "TowerDetails");
                // There are fourteen card texts. From card 1, two LeftShoulder taps go to 0 and
                // then wrap to 13, the last card.
                Assert.Equal(14, Field<System.Collections.Generic.List<string>>(cards, "m_CardString").Count);
                yield return Tap(PlayerIndex.One, Buttons.RightShoulder);
                Assert.Equal(1, Field<int>(cards, "m_CurrentCards"));
                yield return Tap(PlayerIndex.One, Buttons.LeftShoulder);
                yield return Tap(PlayerIndex.One, Buttons.LeftShoulder);
                Assert.Equal(13, Field<int>(cards, "m_CurrentCards"));
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
        }

        [Fact]
        public void ZombieDetailsBrowsesTheTypesAndKeepsTheSkinInTrial()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Zombie Details");
                yield return WaitForScene(Globe.Scene.ZombieDetails);
                yield return 5;
                CZombieDetails details = Field<CZombieDetails>(Current, "ZombieDetails");
                // One LeftShoulder from the opening zombie type is expected to give type 6.
                yield return Tap(PlayerIndex.One, Buttons.LeftShoulder);
                Assert.Equal(6, Field<int>(details, "m_ZombieType"));
                // In trial, DPadUp leaves gEnemyType at 0, while in the paid test below the same
                // tap sets it to 1.
                yield return Tap(PlayerIndex.One, Buttons.DPadUp);
                Assert.Equal(0, Globe.gEnemyType);
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
        }

        [Theory]
        [InlineData("Highscore", Globe.Scene.Highscore)]
        [InlineData("Credits", Globe.Scene.Credits)]
        public void AScreenOfTheMainMenuOpensAndBGoesBack(string entry, Globe.Scene scene)
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, entry);
                yield return WaitForScene(scene);
                yield return 10;
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
        }

        [Fact]
        public void AHighscoreShipFlyingOffTheRightEdgeComesInOnTheLeft()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Highscore");
                yield return WaitForScene(Globe.Scene.Highscore);
                yield return 2;
                CLittleShip ship = Field<CLittleShip[]>(Field<CHighscore>(Current, "Highscore"), "m_Ships")[0];
                // Puts the ship one pixel from the right edge, moving right. Three frames later
                // its X must lie in the left half of the screen, so it wrapped round instead of
                // leaving.
                SetField(ship, "m_Position", new Vector2(Globe.gScreenSize.X - 1, 300));
                SetField(ship, "m_MovingVector", new Vector2(20, 0));
                yield return 3;
                Assert.InRange(Field<Vector2>(ship, "m_Position").X, 0, Globe.gScreenSize.X / 2);
            }
        }

        [Fact]
        public void PurchaseSellsNothingAndTheGameStaysInTrial()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Purchase Game!");
                yield return 10;
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(Globe.Scene.MainMenu, Globe.gCurrentState);
                Assert.Contains("Purchase Game!", Entries(MainMenu));
            }
        }

        [Fact]
        public void ExitClosesTheGame()
        {
            // The 600-frame wait keeps the script unfinished while Exit closes the game, so Run
            // returns false. Had Exit done nothing, the script would finish and Run would return
            // true.
            Assert.False(Run(Script));
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Exit");
                yield return 600;
            }
        }

        [Fact]
        public void AMissingDescriptionShowsTheErrorScreenAndBGoesBack()
        {
            // The path is relative to the working directory. The file is moved back in finally
            // even when Play throws, so later tests still find it.
            string text = Path.Combine("Content", "TextFiles", "Basic.txt");
            File.Move(text, text + ".away");
            try
            {
                Play(Script);
            }
            finally
            {
                File.Move(text + ".away", text);
            }
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Zombie Details");
                // Choosing Zombie Details without Basic.txt should show the error screen with a
                // message, and B should clear gExceptionThrown on the way back to the menu.
                yield return WaitForScene(Globe.Scene.ExceptionThrown);
                Assert.NotEmpty(Globe.gExceptionString);
                yield return 10;
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
                Assert.False(Globe.gExceptionThrown);
            }
        }

        [Fact]
        public void PaidSavesTheSkinAndReadsItBackWhenTheDeviceIsPicked()
        {
            // PlayPaid empties the storage folder once, before Save, so the game Load runs in
            // finds what Save's game stored.
            PlayPaid(Save, Load);
            IEnumerable Save()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Zombie Details");
                yield return WaitForScene(Globe.Scene.ZombieDetails);
                yield return 5;
                yield return Tap(PlayerIndex.One, Buttons.DPadUp);
                Assert.Equal(1, Globe.gEnemyType);
                yield return Tap(PlayerIndex.One, Buttons.B);
                yield return WaitForScene(Globe.Scene.MainMenu);
            }
            IEnumerable Load()
            {
                // ResetGlobe starts the second game with skin 0. Joining picks the storage device,
                // and the skin 1 chosen in the first game is expected to be read back then.
                Assert.Equal(0, Globe.gEnemyType);
                yield return Join(PlayerIndex.One);
                Assert.Equal(1, Globe.gEnemyType);
            }
        }
    }
}

