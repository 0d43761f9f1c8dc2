/*
 * The rules that the jobs rest on, where a fault would slip past the job tests: burn timing and
 * caps, the hot sauce hit, Boom's falloff and sparing, the cheese coat, TacoNet's lookups and the
 * kit's speed and card counting.
 */
using SquadKits.Burn;
using SquadKits.JalroVia;
using SquadKits.Util;
using UnityEngine;
using Xunit;

namespace SquadKits.Tests
{
    /// <summary>
    /// Each fact isolates one rule, driving TacoNet, Boom and BurnStatus directly instead of going
    /// through picked cards.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void BurnTicksFirstHalfASecondAfterIgnitionAndLosesAStackASecond()
        {
            Player[] p = World.Start();
            TacoNet.Burn(p[1], null, 4);
            World.Wait(0.25f);
            // Clearing and reigniting shows that the tick timer restarts from the last ignition,
            // not from the first.
            p[1].GetComponent<BurnStatus>().Clear();
            TacoNet.Burn(p[1], null, 4);

            World.Wait(0.5f - World.Frame);
            // One frame before the half second there has been no tick yet.
            Assert.Equal(100f, p[1].data.health);
            World.Wait(World.Frame);
            // The first tick lands at exactly 0.5 s: 4 stacks × 1.5 = 6.
            Assert.Equal(94f, p[1].data.health, 3);
            Assert.Equal(4, World.Stacks(p[1]));
            World.Wait(0.5f);
            // One second after ignition a stack is gone.
            Assert.Equal(3, World.Stacks(p[1]));
        }

        [Fact]
        public void BurnCapsAtTwentyAndCatchesUpOnALongFrame()
        {
            Player[] p = World.Start();
            TacoNet.Burn(p[1], null, 15);
            TacoNet.Burn(p[1], null, 10);
            // 15 + 10 is capped at 20.
            Assert.Equal(20, World.Stacks(p[1]));

            // A single 1.125 s step crosses the ticks due at 0.5 and 1.0 s, and both of them run.
            Engine.Step(1.125f);
            // Both ticks use 20 stacks, 2 × 20 × 1.5 = 60, so the stack lost at 1.0 s counts only
            // after that second tick.
            Assert.Equal(100f - 2 * 20 * 1.5f, p[1].data.health, 3);
            Assert.Equal(19, World.Stacks(p[1]));
        }

        [Fact]
        public void BurnClearsWhenItsPlayerDies()
        {
            Player[] p = World.Start();
            TacoNet.Burn(p[1], null, 5);
            World.Hurt(p[1], 100f);
            World.Wait(World.Frame);
            // One frame after the player dies, the burn is empty.
            Assert.Equal(0, World.Stacks(p[1]));
        }

        [Fact]
        public void HotSauceSparesTeammateShooterAndBlocker()
        {
            Player[] p = World.Start();
            // A teammate of the shooter, standing at x = −2.
            Player mate = World.Spawn(0, -2f);
            World.Pick(p[0], TacoNames.HotSauce);
            Gun gun = p[0].GetComponent<Gun>();

            gun.Shoot(mate);
            gun.Shoot(p[0]);
            p[1].data.block.DoBlock();
            gun.Shoot(p[1]);
            // The shot at the teammate, the shot at the shooter and the one that meets P1's block
            // all add no stacks.
            Assert.Equal(0, World.Stacks(mate) + World.Stacks(p[0]) + World.Stacks(p[1]));
        }

        [Fact]
        public void OneBulletBurnsOnceWithSeveralSauces()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.HotSauce);
            World.Pick(p[0], TacoNames.HotSauce);
            World.Pick(p[0], TacoNames.Diablo);

            p[0].GetComponent<Gun>().Shoot(p[1]);
            // The three cards' stacks sum into one burn: 2 + 2 + 3 = 7.
            Assert.Equal(2 + 2 + 3, World.Stacks(p[1]));
        }

        [Fact]
        public void BoomFallsOffToHalfAtTheEdgeAndSparesTeamUnlessHurtSource()
        {
            Player[] p = World.Start();
            Player mate = World.Spawn(0, 1f);

            Boom.At(new Vector3(0.5f, 0f, 0f), 4f, 40f, p[0]);
            // P1 is 2 from the centre, so the factor is Lerp(1, 0.5, 2/4) = 0.75 and the loss 30.
            // The source and its team take nothing.
            Assert.Equal(70f, p[1].data.health, 3);
            Assert.Equal(100f, p[0].data.health);
            Assert.Equal(100f, mate.data.health);

            Boom.At(new Vector3(-1.5f, 0f, 0f), 4f, 40f, p[0], hurtSource: true);
            // P1 is now 4 away, right at the edge: half of 40, leaving 50.
            Assert.Equal(50f, p[1].data.health, 3);
            // With hurtSource set, the source 1.5 away takes 40 × (1 − 0.5 × 1.5/4) = 32.5. The
            // teammate is still spared.
            Assert.Equal(100f - 40f * 0.8125f, p[0].data.health, 3);
            Assert.Equal(100f, mate.data.health);
        }

        [Fact]
        public void BoomDealsNothingWithoutASourceThatIsMine()
        {
            Player[] p = World.Start();
            Boom.At(p[1].transform.position, 4f, 40f, null);
            p[0].data.view.IsMine = false;
            Boom.At(p[1].transform.position, 4f, 40f, p[0]);
            // Neither a null source nor one whose view is not this client's deals any damage.
            Assert.Equal(100f, p[1].data.health);
        }

        [Fact]
        public void CheeseKeepsTheStrongerSlowAndLongerTimeThenRestoresSpeed()
        {
            Player[] p = World.Start();
            TacoNet.Cheese(p[1], 3f, 0.5f);
            // The weaker, shorter coat is ignored in favour of the 0.5 slow for 3 s.
            TacoNet.Cheese(p[1], 1f, 0.7f);

            World.Wait(2f);
            Assert.Equal(0.5f, p[1].data.stats.movementSpeed, 4);
            World.Wait(1f);
            Assert.Equal(1f, p[1].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void TacoNetSkipsAnUnknownPlayerAndHealsNoDeadOne()
        {
            Player[] p = World.Start();
            // Once P1 is missing from the player list, burns and cheese aimed at it are dropped.
            PlayerManager.instance.players.Remove(p[1]);
            TacoNet.Burn(p[1], p[0], 3);
            TacoNet.Cheese(p[1], 3f, 0.5f);
            Assert.Equal(0, World.Stacks(p[1]));
            Assert.Equal(1f, p[1].data.stats.movementSpeed);

            World.Hurt(p[0], 100f);
            TacoNet.Heal(p[0], 50f);
            // A heal does not revive a dead player and leaves no burst object.
            Assert.Equal(0f, p[0].data.health);
            Assert.Equal(0, World.Count("SquadKits_Burst"));
        }

        [Fact]
        public void RunForTheBorderAndCheeseSlowAreUndoneExactly()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.RunBorder);
            TacoNet.Burn(p[0], null, 3);
            TacoNet.Cheese(p[0], 1f, 0.5f);

            World.Wait(World.Frame);
            // Exact equality here: 1.5 × 0.5 must come out exactly, and undoing each factor must
            // return exactly 1.5, then 1.
            Assert.Equal(0.75f, p[0].data.stats.movementSpeed);
            World.Wait(1f);
            Assert.Equal(1.5f, p[0].data.stats.movementSpeed);
            World.Wait(3f);
            Assert.Equal(1f, p[0].data.stats.movementSpeed);
        }

        [Fact]
        public void KitCountsCardsByExactTitle()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.HotSauce);
            CardInfo lookalike = new GameObject("Card", typeof(CardInfo)).GetComponent<CardInfo>();
            // A trailing space makes this a different title, so it must not count as Hot Sauce.
            lookalike.cardName = "Hot Sauce Packet ";
            p[0].data.currentCards.Add(lookalike);

            TacoKit kit = p[0].GetComponent<TacoKit>();
            kit.Recount();
            Assert.Equal(1, kit.HotSauce);
        }
    }
}
