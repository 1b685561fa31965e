/*
 * Starts games with one joined pad and checks the levels once loaded: level one's map size,
 * player, base, trees and walkable cells; a wave sent with X walking only walkable cells to a
 * tree; and, in a paid game, the challenge map with its own base and two trees.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;
using static GameTests.GameHarness;

namespace GameTests
{
    public class LevelTests
    {
        [Fact]
        public void LevelOneStandsAsItsMapSays()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                Assert.Equal(1, Globe.gCurrentLevel);
                Assert.Equal(10, Globe.gMapSize);
                Assert.Equal(Cell(4, 7), Entities<CPlayer>().Single().GetPosition());
                Assert.Equal(Cell(1, 1), Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single()).GetPosition());
                // The tree positions are sorted by X, so the check does not depend on the order of
                // their UIDs.
                Assert.Equal(new[] { Cell(1, 7), Cell(8, 7) },
                    LevelHolderAndLoader.gResourceUIDs.Select(uid => Globe.gEntMan.GetEnt(uid).GetPosition()).OrderBy(p => p.X));
                Assert.False(Node(0, 0).GetWalkAble());
                Assert.False(Node(3, 2).GetWalkAble());
                Assert.True(Node(8, 2).GetWalkAble());
                // Sixty more frames must pass without the game leaving its scene.
                yield return 60;
                Assert.Equal(Globe.Scene.MainGame, Globe.gCurrentState);
            }
        }

        [Fact]
        public void XSendsAWaveThatWalksTheGrassToATree()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                yield return Tap(PlayerIndex.One, Buttons.X);
                yield return WaitFor(() => Entities<CZombie>().Count > 0, "a zombie");
                CZombie zombie = Entities<CZombie>().First();
                Vector2 start = zombie.GetPosition();
                // Samples the zombie every 15 frames, 12 times, so 180 frames in all, rounding its
                // position to the nearest cell; a position 3.6 grid sizes across counts as cell 4,
                // and that cell's node must be walkable.
                for (int i = 0; i < 12; i++)
                {
                    yield return 15;
                    Vector2 cell = zombie.GetPosition() / Globe.gGridSize;
                    Assert.True(Node((int)Math.Round(cell.X), (int)Math.Round(cell.Y)).GetWalkAble(), "the zombie left the path");
                }
                // By then the zombie is expected to have reached a tree and be harvesting, more
                // than one cell from where it appeared.
                Assert.Equal(eState.Harvesting, zombie.GetState());
                Assert.True(Globe.Distance(start, zombie.GetPosition()) > Globe.gGridSize, "the zombie did not leave the base");
            }
        }

        [Fact]
        public void PaidHighscoreChalangeLoadsTheChallengeMap()
        {
            PlayPaid(Script);
            IEnumerable Script()
            {
                yield return Join(PlayerIndex.One);
                yield return Choose(MainMenu, "Highscore Chalange");
                yield return WaitForScene(Globe.Scene.HighscoreChalange);
                yield return 2;
                // The challenge map is expected to report level -1, with its base at cell (8, 1)
                // rather than level one's (1, 1).
                Assert.Equal(-1, Globe.gCurrentLevel);
                Assert.Equal(Cell(8, 1), Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single()).GetPosition());
                Assert.Equal(2, LevelHolderAndLoader.gResourceUIDs.Count);
            }
        }
    }
}
