/*
 * Registers the mod with the plugin loader, applies Harmony patches, builds the ten custom cards
 * and resets per-player fire state between points. Awake stores the singleton and patches; Start,
 * which runs after it, registers the cards and hooks. The point-start and game-start hooks share
 * one handler. It walks every player and clears their burn, cheese slow and kit round state where
 * those components exist.
 */
using System.Collections;
using BepInEx;
using HarmonyLib;
using SquadKits.JalroVia.Cards;
using SquadKits.Burn;
using UnboundLib.Cards;
using UnboundLib.GameModes;

namespace SquadKits
{
    [BepInDependency("com.willis.rounds.unbound")]
    [BepInPlugin(ModId, ModName, Version)]
    [BepInProcess("Rounds.exe")]
    public class SquadKitsPlugin : BaseUnityPlugin
    {
        public const string ModId = "com.squad.rounds.squadkits";
        public const string ModName = "SquadKits";
        public const string Version = "1.0.0";
        /// <summary>
        /// Set in Awake. Static helpers such as Co.Run start coroutines on this instance, so they
        /// depend on Awake having run.
        /// </summary>
        public static SquadKitsPlugin Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            new Harmony(ModId).PatchAll();
        }

        private void Start()
        {
            CustomCard.BuildCard<HotSaucePacket>();
            CustomCard.BuildCard<DiabloSauce>();
            CustomCard.BuildCard<CrunchwrapSupreme>();
            CustomCard.BuildCard<RingTheBell>();
            CustomCard.BuildCard<Fourthmeal>();
            CustomCard.BuildCard<LiveMas>();
            CustomCard.BuildCard<RunForTheBorder>();
            CustomCard.BuildCard<FireRoasted>();
            CustomCard.BuildCard<SayCheese>();
            CustomCard.BuildCard<VolcanoTaco>();

            // Both hooks share one handler, so the first point of a game also starts from cleared
            // state.
            GameModeManager.AddHook(GameModeHooks.HookPointStart, OnPointStart);
            GameModeManager.AddHook(GameModeHooks.HookGameStart, OnPointStart);
        }

        private IEnumerator OnPointStart(IGameModeHandler gm)
        {
            // Components are looked up rather than added, so players that never gained them are
            // skipped.
            foreach (Player p in PlayerManager.instance.players)
            {
                BurnStatus burn = p.GetComponent<BurnStatus>();
                if (burn != null)
                {
                    burn.Clear();
                }

                CheeseCoated cheese = p.GetComponent<CheeseCoated>();
                if (cheese != null)
                {
                    cheese.Clear();
                }

                var kit = p.GetComponent<SquadKits.JalroVia.TacoKit>();
                if (kit != null)
                {
                    kit.ResetRound();
                }
            }
            yield break;
        }
    }
}
