/*
 * One test a job of JOBS.md, through the plug-in as the loader loads it: cards picked, bullets
 * fired, blocks and frames as the host gives them, results read from the players.
 */
using System.Linq;
using SquadKits.Burn;
using SquadKits.JalroVia;
using SquadKits.Util;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;
using Xunit;

namespace SquadKits.Tests
{
    /// <summary>
    /// Each fact begins with World.Start, which resets the engine, the host's lists and the
    /// plug-in, so no fact sees another's cards, burns or hooks. Running the facts in parallel is
    /// turned off for the assembly.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void LoadThePlugin()
        {
            SquadKitsPlugin plugin = World.Load();

            // World.Load adds the plug-in and steps one frame, so the registration checked below
            // happens within that frame.
            Assert.Same(plugin, SquadKitsPlugin.Instance);
            // The sequence is compared in order, so adding, removing or reordering a card breaks
            // this assertion.
            Assert.Equal(new[]
            {
                TacoNames.HotSauce, TacoNames.Diablo, TacoNames.Crunchwrap, TacoNames.Bell,
                TacoNames.Fourthmeal, TacoNames.LiveMas, TacoNames.RunBorder, TacoNames.FireRoasted,
                TacoNames.SayCheese, TacoNames.Volcano
            }, CustomCard.cards.Select(c => c.cardName));
            Assert.All(CustomCard.cards, c => Assert.Equal("SYLAVIO", c.modName));
            // Each hook list must hold exactly one entry, so registering a hook twice fails here.
            Assert.Single(GameModeManager.hooks[GameModeHooks.HookGameStart]);
            Assert.Single(GameModeManager.hooks[GameModeHooks.HookPointStart]);
        }

        [Fact]
        public void HotSaucePacket()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.HotSauce);
            Gun gun = p[0].GetComponent<Gun>();
            Assert.Equal(0.9f, gun.damage, 4);
            // Single requires the gun to spawn exactly one object, and that object must carry the
            // hit effect.
            Assert.NotNull(gun.objectsToSpawn.Single().AddToProjectile.GetComponent<HotSauceHitEffect>());

            gun.Shoot(p[1]);
            Assert.Equal(2, World.Stacks(p[1]));
            // This is the health right after the hit, before any burn tick.
            Assert.Equal(50.5f, p[1].data.health, 3);
            World.Wait(0.5f);
            // The first tick comes half a second after the hit: 50.5 − 47.5 = 3, which is two
            // stacks at 1.5 each.
            Assert.Equal(47.5f, p[1].data.health, 3);
            // Exactly one sprite renderer may hang under the player, and it stays shown while the
            // burn lasts.
            Assert.True(p[1].GetComponentsInChildren<SpriteRenderer>().Single().enabled);
            World.Wait(1f);
            // After a second and a half one stack has gone, at one stack a second.
            Assert.Equal(1, World.Stacks(p[1]));
        }

        [Fact]
        public void DiabloSauce()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.Diablo);
            Assert.Equal(1.15f, p[0].GetComponent<Gun>().attackSpeed, 4);

            p[0].GetComponent<Gun>().Shoot(p[1]);
            Assert.Equal(3, World.Stacks(p[1]));
            World.Wait(0.5f);
            // 100 − 55 − 6.75 = 38.25, so one tick of three stacks costs 6.75, or 2.25 a stack.
            Assert.Equal(100f - 55f - 3 * 1.5f * 1.5f, p[1].data.health, 3);
        }

        [Fact]
        public void CrunchwrapSupreme()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.Crunchwrap);
            World.Pick(p[0], TacoNames.HotSauce);
            Assert.Equal(115f, p[0].data.maxHealth, 3);

            // Crunchwrap raises health to 115, so this hit leaves 65.
            World.Hurt(p[0], 50f);
            p[0].GetComponent<Gun>().Shoot(p[1]);
            World.Wait(0.5f);
            // The tick of two stacks deals 3, and 0.6 of it comes back to the shooter: 65 + 1.8 =
            // 66.8.
            Assert.Equal(65f + 3f * 0.6f, p[0].data.health, 3);
        }

        [Fact]
        public void RingTheBell()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.Bell);

            TacoNet.Burn(p[1], p[0], 5);
            Assert.Equal(5, World.Stacks(p[1]));
            // The sixth stack sets off the bell. It removes every stack, deals 6 × 7 = 42 and
            // pushes the target, while the card's owner loses no health.
            TacoNet.Burn(p[1], p[0], 1);
            Assert.Equal(0, World.Stacks(p[1]));
            Assert.Equal(100f - 6 * 7f, p[1].data.health, 3);
            Assert.NotEqual(Vector2.zero, p[1].data.velocity);
            Assert.Equal(100f, p[0].data.health);
        }

        [Fact]
        public void Fourthmeal()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.Fourthmeal);
            World.Pick(p[0], TacoNames.Fourthmeal);
            Assert.StartsWith("Heal below 35% HP", World.Card(TacoNames.Fourthmeal).cardStats[0].stat);

            // 100 − 64 = 36 is still above 35%, so a frame later no heal has happened.
            World.Hurt(p[0], 64f);
            World.Wait(World.Frame);
            Assert.Equal(36f, p[0].data.health, 3);
            // Now at 34, which is below 35%. One frame later 60 comes back, giving 94.
            World.Hurt(p[0], 2f);
            World.Wait(World.Frame);
            Assert.Equal(94f, p[0].data.health, 3);

            // Two copies halve the 18 s cooldown.
            World.Hurt(p[0], 60f);
            // 94 − 60 = 34, but the 9 s cooldown from the last heal has not run out at 8.5 s. The
            // heal comes by 9.5 s.
            World.Wait(8.5f);
            Assert.Equal(34f, p[0].data.health, 3);
            World.Wait(1f);
            Assert.Equal(94f, p[0].data.health, 3);
        }

        [Fact]
        public void LiveMas()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.LiveMas);

            p[0].data.block.DoBlock();
            // P1 stands 2.5 away. The 35 damage falls off linearly toward half at 4.5, so it deals
            // 35 × 0.7222 ≈ 25.28.
            Assert.Equal(100f - 35f * Mathf.Lerp(1f, 0.5f, 2.5f / 4.5f), p[1].data.health, 3);
            // P1 is to the right of the blocker, so it is pushed toward +x.
            Assert.True(p[1].data.velocity.x > 0f);
            // The block costs the blocker 10 health and sets them burning with three stacks.
            Assert.Equal(90f, p[0].data.health, 3);
            Assert.Equal(3, World.Stacks(p[0]));

            World.Hurt(p[0], 89.5f);
            World.Wait(3f);
            // At 0.5 health with three stacks of their own burn, the blocker must still be alive
            // three seconds later.
            Assert.False(p[0].data.dead);
        }

        [Fact]
        public void RunForTheBorder()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.RunBorder);
            World.Pick(p[1], TacoNames.HotSauce);

            // Hot Sauce makes P0 burn, and burning turns on Run for the Border's speed boost.
            p[1].GetComponent<Gun>().Shoot(p[0]);
            World.Wait(World.Frame);
            Assert.Equal(1.5f, p[0].data.stats.movementSpeed, 4);
            World.Wait(3f);
            // By three seconds later the boost is gone and the speed is back to exactly 1.
            Assert.Equal(1f, p[0].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void FireRoasted()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.FireRoasted);
            World.Pick(p[0], TacoNames.LiveMas);
            Assert.Equal("6% HP/s", World.Card(TacoNames.FireRoasted).cardStats[0].amount);

            // 90 HP and 3 stacks of one's own burn: 6 regained and two ticks of 2.25 in a second.
            p[0].data.block.DoBlock();
            World.Wait(1f);
            // A range rather than one value: 90 + 6 − 2 × 2.25 = 91.5, with slack for when the
            // ticks and the regeneration land.
            Assert.InRange(p[0].data.health, 90.5f, 92f);
        }

        [Fact]
        public void SayCheese()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.SayCheese);
            // This third player is on P1's team, 7.5 from the blocker, far enough to be left
            // untouched.
            Player far = World.Spawn(1, 7.5f);
            Assert.Equal(0.25f, p[0].data.block.cdAdd, 4);

            p[0].data.block.DoBlock();
            // The block leaves one burst object, which deals 10, adds four stacks and halves
            // speed.
            Assert.Equal(1, World.Count("SquadKits_Burst"));
            Assert.Equal(90f, p[1].data.health, 3);
            Assert.Equal(4, World.Stacks(p[1]));
            Assert.Equal(0.5f, p[1].data.stats.movementSpeed, 4);
            Assert.Equal(100f, far.data.health);
            World.Wait(3f);
            // The cheese slow lasts up to three seconds, after which the speed is restored.
            Assert.Equal(1f, p[1].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void VolcanoTaco()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.Volcano);
            Assert.Equal(0.5f, p[0].data.block.cdAdd, 4);

            p[0].data.block.DoBlock();
            // The block throws five lava bombs, and all of them are gone within two seconds. They
            // hurt the enemy but not the blocker.
            Assert.Equal(5, World.Count("SquadKits_LavaBomb"));
            World.Wait(2f);
            Assert.Equal(0, World.Count("SquadKits_LavaBomb"));
            Assert.True(p[1].data.health < 100f);
            Assert.Equal(100f, p[0].data.health);
        }

        [Fact]
        public void NewGameOrNewPoint()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.RunBorder);
            World.Pick(p[0], TacoNames.Fourthmeal);
            World.Pick(p[1], TacoNames.SayCheese);
            // 100 − 66 = 34, so Fourthmeal heals P0 to 94 and its cooldown starts.
            World.Hurt(p[0], 66f);
            World.Wait(World.Frame);
            // The cheese burst hits P0 from 2.5 away: 94 − 10 = 84. The hurt that follows then
            // leaves 24, with the heal still on cooldown.
            p[1].data.block.DoBlock();
            World.Hurt(p[0], 60f);
            World.Wait(World.Frame);
            // Run for the Border's 1.5 times the cheese's 0.5 gives 0.75.
            Assert.Equal(0.75f, p[0].data.stats.movementSpeed, 4);

            // The point-start hook clears the stacks, the cheese coat and the speed change.
            GameModeManager.RunHook(GameModeHooks.HookPointStart);
            Assert.Equal(0, World.Stacks(p[0]));
            Assert.False(p[0].GetComponent<CheeseCoated>().IsCoated);
            Assert.Equal(1f, p[0].data.stats.movementSpeed, 4);
            World.Wait(World.Frame);
            // 24 + 60 = 84, so the point start also lets Fourthmeal heal again at once.
            Assert.Equal(84f, p[0].data.health, 3);
        }

        [Fact]
        public void LosingACard()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.LiveMas);

            // Losing the card and letting a frame pass must switch off its block.
            World.Card(TacoNames.LiveMas).GetComponent<ApplyCardStats>().Lose(p[0]);
            World.Wait(World.Frame);
            p[0].data.block.DoBlock();
            Assert.Equal(100f, p[1].data.health);
            Assert.Equal(100f, p[0].data.health);
        }

        [Fact]
        public void OneAuthoritativeClient()
        {
            Player[] p = World.Start();
            World.Pick(p[0], TacoNames.LiveMas);
            // The view is not this client's, so the block may run only its visuals: no damage, no
            // cost and no self-burn.
            p[0].data.view.IsMine = false;

            p[0].data.block.DoBlock();
            Assert.Equal(100f, p[1].data.health);
            Assert.Equal(100f, p[0].data.health);
            Assert.Equal(0, World.Stacks(p[0]));
            // The visuals still appear here: two ring objects.
            Assert.Equal(2, World.Count("SquadKits_Ring"));
            TacoNet.Burn(p[1], p[0], 2);
            // A burn sent through TacoNet still lands on P1, even while P0's view is not this
            // client's.
            Assert.Equal(2, World.Stacks(p[1]));
            World.Wait(1f);
            // Within a second every ring and burst object has removed itself.
            Assert.Equal(0, World.Count("SquadKits_Ring") + World.Count("SquadKits_Burst"));
        }
    }
}
