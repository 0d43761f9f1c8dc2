/*
 * The host's part for the tests: a fresh engine with the plug-in loaded as the loader does it,
 * players spawned on a floor, cards picked by title and frames stepped.
 */
using System.Linq;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SquadKits.Tests
{
    internal static class World
    {
        /// <summary>Clears the engine and the host's lists, then loads the plug-in.</summary>
        public static SquadKitsPlugin Load()
        {
            Engine.Reset();
            PlayerManager.instance.players.Clear();
            GameModeManager.hooks.Clear();
            CustomCard.cards.Clear();
            SquadKitsPlugin plugin = new GameObject("Loader").AddComponent<SquadKitsPlugin>();
            Engine.Step(0.02f);
            return plugin;
        }
    }
}
