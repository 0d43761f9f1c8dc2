/*
 * Stand-in for UnboundLib, the game's modding library, written for SquadKits to run outside the
 * game: custom cards built onto card objects, game-mode hooks the host runs by key, and RPCs that
 * reach the one client here (this process).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnboundLib
{
    /// <summary>Marks a static method that NetworkingManager.RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UnboundRPCAttribute : Attribute
    {
    }
}

namespace UnboundLib.Networking
{
    public static class NetworkingManager
    {
        /// <summary>Calls the type's [UnboundRPC] static method of that name on every client:
        /// here, this process.</summary>
        public static void RPC(Type type, string methodName, params object[] args)
        {
            type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == methodName && m.IsDefined(typeof(UnboundRPCAttribute), false))
                .Invoke(null, args);
        }
    }
}

namespace UnboundLib.GameModes
{
    public interface IGameModeHandler
    {
    }

    public static class GameModeHooks
    {
        public const string HookGameStart = "GameStart";
        public const string HookPointStart = "PointStart";
    }

    public static class GameModeManager
    {
        /// <summary>The handlers added under each hook key.</summary>
        public static readonly Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>> hooks =
            new Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>>();

        public static void AddHook(string key, Func<IGameModeHandler, IEnumerator> action)
        {
            if (!hooks.ContainsKey(key))
            {
                hooks[key] = new List<Func<IGameModeHandler, IEnumerator>>();
            }
            hooks[key].Add(action);
        }

        /// <summary>Host call: runs each handler of the key to its end.</summary>
        public static void RunHook(string key)
        {
            if (!hooks.ContainsKey(key))
            {
                return;
            }
            foreach (Func<IGameModeHandler, IEnumerator> handler in hooks[key])
            {
                IEnumerator routine = handler(null);
                while (routine.MoveNext())
                {
                }
            }
        }
    }
}

namespace UnboundLib.Cards
{
    public abstract class CustomCard : MonoBehaviour
    {
        /// <summary>Every card built, where the host finds a card by title.</summary>
        public static readonly List<CardInfo> cards = new List<CardInfo>();

        protected abstract string GetTitle();
        protected abstract string GetDescription();
        protected abstract CardInfo.Rarity GetRarity();
        protected abstract CardInfoStat[] GetStats();
        protected abstract CardThemeColor.CardThemeColorType GetTheme();
        protected abstract GameObject GetCardArt();
        public abstract string GetModName();

        public virtual void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public abstract void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats);

        public abstract void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats);

        /// <summary>A card object with its stat parts and a T, set up and described by T.</summary>
        public static void BuildCard<T>() where T : CustomCard
        {
            var go = new GameObject(typeof(T).Name, typeof(CardInfo), typeof(Gun), typeof(ApplyCardStats),
                typeof(CharacterStatModifiers), typeof(Block), typeof(T));
            DontDestroyOnLoad(go);
            T card = go.GetComponent<T>();
            CardInfo info = go.GetComponent<CardInfo>();
            card.SetupCard(info, go.GetComponent<Gun>(), go.GetComponent<ApplyCardStats>(),
                go.GetComponent<CharacterStatModifiers>(), go.GetComponent<Block>());
            info.cardName = card.GetTitle();
            info.description = card.GetDescription();
            info.rarity = card.GetRarity();
            info.colorTheme = card.GetTheme();
            info.cardStats = card.GetStats();
            info.modName = card.GetModName();
            cards.Add(info);
        }
    }
}
