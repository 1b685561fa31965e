/*
 * Checks the villager side of level 1: buying units on the player base, a thief stealing from the
 * enemy base, the resource blackboard, and a healer tending a tree. Tests run local iterator
 * scripts through Play. StandOnPlayerBase is a shared opening that they yield into first. Cash and
 * resource numbers are asserted against the 505 starting cash and the enemy base's 500 resources.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using norviNix;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;
using Xunit;
using static GameTests.GameHarness;

namespace GameTests
{
    public class VillagerTests
    {
        /// <summary>Starts level 1 and moves player one's cursor from the spawn onto the player base below it.</summary>
        static IEnumerable StandOnPlayerBase()
        {
            yield return StartLevel(1);
            yield return Step(PlayerIndex.One, -Vector2.UnitY);
        }

        [Fact]
        public void OnThePlayerBaseDPadUpPicksTheThiefAndABuysOne()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StandOnPlayerBase();
                CPlayer player = Globe.gPlayers[0];
                yield return Tap(PlayerIndex.One, Buttons.DPadUp);
                yield return Tap(PlayerIndex.One, Buttons.A);
                // DPadUp selects the thief, and A buys it for 75 (505 to 430).
                Assert.Equal(505 - 75, player.GetCash());
                Assert.Single(Entities<CThief>());
            }
        }

        [Fact]
        public void AThiefAtTheEnemyBaseStealsAndPaysThePlayers()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StandOnPlayerBase();
                CPlayer player = Globe.gPlayers[0];
                CBase enemyBase = (CBase)Globe.gEntMan.GetEnt(LevelHolderAndLoader.gBaseUIDs.Single());
                yield return Tap(PlayerIndex.One, Buttons.DPadUp);
                yield return Tap(PlayerIndex.One, Buttons.A);
                CThief thief = Entities<CThief>().Single();
                // The thief is moved straight onto the enemy base instead of walking there.
                SetField(thief, "m_Position", enemyBase.GetPosition());
                yield return 3;
                Assert.Empty(Entities<CThief>());
                // The theft takes 75 from the base (500 to 425) and pays the players 75, bringing
                // cash back to 505.
                Assert.Equal(500 - 75, enemyBase.GetResources());
                Assert.Equal(505, player.GetCash());
            }
        }

        [Fact]
        public void TheBlackBoardDropsEveryResourceThatIsGone()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StartLevel(1);
                // Each tree is posted to the blackboard and then removed from the entity manager.
                // This leaves entries for entities that no longer exist.
                foreach (int tree in LevelHolderAndLoader.gResourceUIDs)
                {
                    Globe.gBlackBoard.AddToResourceBlackBoard(tree, new Vector2(9, 0));
                    Globe.gEntMan.RemoveEntity(tree);
                }
                yield return 2;
                Globe.gBlackBoard.AddToResourceBlackBoard(Globe.gPlayerBaseHash, Vector2.Zero);
                // After two yields, the player base is the best resource, so none of the removed
                // trees is still chosen.
                Assert.Equal(Globe.gPlayerBaseHash, Globe.gBlackBoard.GetBestResource());
            }
        }

        [Fact]
        public void AHealerWalksToATreeAndRaisesItsCount()
        {
            Play(Script);
            IEnumerable Script()
            {
                yield return StandOnPlayerBase();
                KeyItem[] trees = Entities<KeyItem>().ToArray();
                // The counts are taken before the purchase, so the final sum can be compared
                // against them.
                int[] counts = trees.Select(t => t.GetResourceCount()).ToArray();
                // With no DPad selection, A on the player base buys a healer for 1 (505 to 504).
                yield return Tap(PlayerIndex.One, Buttons.A);
                Assert.Equal(504, Globe.gPlayers[0].GetCash());
                CVilager healer = Entities<CVilager>().Single();
                // The healer leaving the entity manager marks the end of its trip.
                yield return WaitFor(() => Globe.gEntMan.GetEnt(healer.GetUID()) == null, "the healer to heal", 60 * 15);
                yield return 2;
                // Exactly one tree gained exactly one unit, so the total over all trees rises by
                // 1.
                Assert.Equal(counts.Sum() + 1, trees.Sum(t => t.GetResourceCount()));
            }
        }
    }
}
