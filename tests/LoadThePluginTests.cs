/*
 * Job 1: the plug-in, loaded as the loader does it, builds the ten cards and adds both hooks.
 */
using System.Linq;
using SquadKits.JalroVia;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using Xunit;

namespace SquadKits.Tests
{
    public class LoadThePluginTests
    {
        [Fact]
        public void LoadThePlugin()
        {
            SquadKitsPlugin plugin = World.Load();

            Assert.Same(plugin, SquadKitsPlugin.Instance);
            Assert.Equal(new[]
            {
                TacoNames.HotSauce, TacoNames.Diablo, TacoNames.Crunchwrap, TacoNames.Bell,
                TacoNames.Fourthmeal, TacoNames.LiveMas, TacoNames.RunBorder, TacoNames.FireRoasted,
                TacoNames.SayCheese, TacoNames.Volcano
            }, CustomCard.cards.Select(c => c.cardName));
            Assert.All(CustomCard.cards, c => Assert.Equal("SYLAVIO", c.modName));
            Assert.Single(GameModeManager.hooks[GameModeHooks.HookGameStart]);
            Assert.Single(GameModeManager.hooks[GameModeHooks.HookPointStart]);
        }
    }
}
