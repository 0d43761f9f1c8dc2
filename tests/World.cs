/*
 * The host's part for the tests: a fresh engine with the plug-in loaded as the loader does it,
 * a floor and two players, cards picked by title and frames stepped.
 */
using System;
using System.Linq;
using SquadKits.Burn;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SquadKits.Tests
{
    internal static class World
    {
        /// <summary>A 64th of a second, so that frames add up to times exactly.</summary>
        public const float Frame = 1f / 64f;

        /// <summary>Clears the engine and the host's lists, then loads the plug-in.</summary>
        public static SquadKitsPlugin Load()
        {
            Engine.Reset();
            PlayerManager.instance.players.Clear();
            GameModeManager.hooks.Clear();
            CustomCard.cards.Clear();
            SquadKitsPlugin plugin = new GameObject("Loader").AddComponent<SquadKitsPlugin>();
            Engine.Step(Frame);
            return plugin;
        }

        /// <summary>Loads the plug-in, places a floor, spawns P0 (team 0) at (0, 0) and P1
        /// (team 1) at (2.5, 0) and runs the game-start hook.</summary>
        public static Player[] Start()
        {
            Load();
            var floor = new GameObject("Floor", typeof(BoxCollider2D));
            floor.transform.position = new Vector3(0f, -5.5f, 0f);
            floor.GetComponent<BoxCollider2D>().size = new Vector2(100f, 10f);
            Player[] players = { Spawn(0, 0f), Spawn(1, 2.5f) };
            GameModeManager.RunHook(GameModeHooks.HookGameStart);
            return players;
        }

        public static Player Spawn(int team, float x)
        {
            return PlayerManager.instance.Spawn(team, new Vector3(x, 0f, 0f));
        }

        public static CardInfo Card(string title)
        {
            return CustomCard.cards.First(c => c.cardName == title);
        }

        /// <summary>The player takes the card, then one frame passes.</summary>
        public static void Pick(Player player, string title)
        {
            Card(title).GetComponent<ApplyCardStats>().Pick(player);
            Wait(Frame);
        }

        public static void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Frame); i++)
            {
                Engine.Step(Frame);
            }
        }

        public static void Hurt(Player player, float damage)
        {
            player.data.healthHandler.CallTakeDamage(Vector2.down * damage, Vector2.zero, null, null, true);
        }

        public static int Stacks(Player player)
        {
            BurnStatus burn = player.GetComponent<BurnStatus>();
            return burn != null ? burn.Stacks : 0;
        }

        /// <summary>Live objects of that name.</summary>
        public static int Count(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
        }
    }
}
