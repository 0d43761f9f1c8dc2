/*
 * Defines the card set: a shared base plus one subclass per card. The base names the mod, gives no
 * art and sets a default theme. Each subclass supplies its own title, description, rarity, theme
 * and stat lines. Taking or losing any card asks the player's TacoKit to recount. Cards that
 * change the gun or block do so in SetupCard, and the sauce cards add a bullet component through
 * one shared prefab. Stat lines read TacoKit's constants where those hold the number shown, and
 * several cards here set nothing beyond their text.
 */
using System.Collections.Generic;
using System.Linq;
using SquadKits.Burn;
using SquadKits.Util;
using UnboundLib.Cards;
using UnityEngine;

namespace SquadKits.JalroVia.Cards
{
    /// <summary>
    /// Subclasses override only what differs, so a card without its own GetTheme keeps
    /// FirepowerYellow.
    /// </summary>
    public abstract class TacoCard : CustomCard
    {
        private static GameObject saucePrefab;

        public override string GetModName() => "SYLAVIO";
        protected override GameObject GetCardArt() => null;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Recount is scheduled by name through Unity's Invoke with no delay instead of being
            // called directly, so it runs after this callback has returned.
            player.gameObject.GetOrAdd<TacoKit>().Invoke("Recount", 0f);
        }

        public override void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // On removal the kit is only looked up, not created, so a player without one is
            // skipped.
            TacoKit kit = player.GetComponent<TacoKit>();
            kit?.Invoke("Recount", 0f);
        }

        /// <summary>
        /// Builds one display row: the amount text is used exactly as given, and simepleAmount
        /// stays notAssigned.
        /// </summary>
        protected static CardInfoStat Stat(bool positive, string stat, string amount)
        {
            return new CardInfoStat
            {
                positive = positive,
                stat = stat,
                amount = amount,
                simepleAmount = CardInfoStat.SimpleAmount.notAssigned
            };
        }

        // Hot sauce is a projectile component on the gun: objectsToSpawn entries get attached to
        // every bullet the gun fires.
        protected static void AddSauceToBullets(Gun gun)
        {
            // The prefab is built once and shared by every gun. DontDestroyOnLoad keeps it alive
            // across scene loads, so entries that point to it stay valid.
            if (saucePrefab == null)
            {
                saucePrefab = new GameObject("SquadKits_HotSauce", typeof(HotSauceHitEffect));
                UnityEngine.Object.DontDestroyOnLoad(saucePrefab);
            }
            // A null array counts as empty. Existing entries are copied, one sauce entry is
            // appended and the array is replaced, so each call adds one more entry.
            List<ObjectsToSpawn> spawns = (gun.objectsToSpawn ?? new ObjectsToSpawn[0]).ToList();
            spawns.Add(new ObjectsToSpawn { AddToProjectile = saucePrefab });
            gun.objectsToSpawn = spawns.ToArray();
        }
    }

    public class HotSaucePacket : TacoCard
    {
        protected override string GetTitle() => TacoNames.HotSauce;
        protected override string GetDescription() => "Every bullet comes extra saucy. Hits set enemies on fire.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            AddSauceToBullets(gun);
            // 0.9 is what the card lists as the -10% damage line.
            gun.damage = 0.9f;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Burn stacks on hit", "+" + TacoKit.StacksPerHotSauce),
                Stat(false, "Damage", "-10%"),
            };
        }
    }

    public class DiabloSauce : TacoCard
    {
        protected override string GetTitle() => TacoNames.Diablo;
        protected override string GetDescription() => "The packet that says \"Are you sure?\" Your burns hit way harder.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            AddSauceToBullets(gun);
            // 1.15 is what the card lists as the -15% attack speed line.
            gun.attackSpeed = 1.15f;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Burn stacks on hit", "+" + TacoKit.StacksPerDiablo),
                Stat(true, "Burn damage", "+" + 50 + "%"),
                Stat(false, "Attack speed", "-15%"),
            };
        }
    }

    public class CrunchwrapSupreme : TacoCard
    {
        protected override string GetTitle() => TacoNames.Crunchwrap;
        protected override string GetDescription() => "Burn you deal heals you. Folded with love.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.15 matches the card's +15% HP line.
            statModifiers.health = 1.15f;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Heal from burn dealt", 60 + "%"),
                Stat(true, "HP", "+15%"),
            };
        }
    }

    /// <summary>
    /// No SetupCard here, so the card changes no gun, block or stat values. The description and
    /// the first stat row both show TacoKit.BellThreshold.
    /// </summary>
    public class RingTheBell : TacoCard
    {
        protected override string GetTitle() => TacoNames.Bell;
        protected override string GetDescription() => "Enemies that reach " + TacoKit.BellThreshold + " burn stacks explode, consuming the stacks.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Detonate at", TacoKit.BellThreshold + " stacks"),
                Stat(true, "Damage per stack", "" + TacoKit.BellDamagePerStack),
            };
        }
    }

    /// <summary>
    /// The 35% threshold, the 60% heal and the 18 s cooldown exist here only as display text.
    /// </summary>
    public class Fourthmeal : TacoCard
    {
        protected override string GetTitle() => TacoNames.Fourthmeal;
        protected override string GetDescription() => "The meal between dinner and breakfast. When you drop low, eat a huge heal all at once.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Heal below " + 35 + "% HP", "+" + 60 + "% HP"),
                Stat(false, "Cooldown", TacoKit.FourthmealCooldown + "s"),
            };
        }
    }

    /// <summary>
    /// Sets no values in this class; the 35 damage, 10% HP and 3 stacks appear only in its stat
    /// lines.
    /// </summary>
    public class LiveMas : TacoCard
    {
        protected override string GetTitle() => TacoNames.LiveMas;
        protected override string GetDescription() => "Blocking burns you and blows up everything around you.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Block explosion", "" + TacoKit.LiveMasDamage + " dmg"),
                Stat(false, "Self damage on block", 10 + "% HP"),
                Stat(false, "Ignite yourself", TacoKit.LiveMasSelfBurn + " stacks"),
            };
        }
    }

    /// <summary>
    /// Only a stat line and a theme here; the 50% speed figure is text.
    /// </summary>
    public class RunForTheBorder : TacoCard
    {
        protected override string GetTitle() => TacoNames.RunBorder;
        protected override string GetDescription() => "Being on fire is a great motivator. Move faster while burning.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Speed while burning", "+" + 50 + "%"),
            };
        }
    }

    /// <summary>
    /// Display only here: the 6% HP/s regen and the -50% self-burn appear as stat text.
    /// </summary>
    public class FireRoasted : TacoCard
    {
        protected override string GetTitle() => TacoNames.FireRoasted;
        protected override string GetDescription() => "Regenerate while burning. Your own flames hurt you less.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Regen while burning", 6 + "% HP/s"),
                Stat(true, "Self-burn damage", "-50%"),
            };
        }
    }

    public class SayCheese : TacoCard
    {
        protected override string GetTitle() => TacoNames.SayCheese;
        protected override string GetDescription() =>
            "Blocking snaps a camera flash that coats nearby enemies in fiery nacho cheese, slowing and burning them.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 0.25 matches the card's +0.25s block cooldown line.
            block.cdAdd = 0.25f;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Flash slow", 50 + "% for " + TacoKit.CheeseDuration + "s"),
                Stat(true, "Nacho burn", "+" + TacoKit.CheeseBurn + " stacks"),
                Stat(false, "Block cooldown", "+0.25s"),
            };
        }
    }

    public class VolcanoTaco : TacoCard
    {
        protected override string GetTitle() => TacoNames.Volcano;
        protected override string GetDescription() => "Blocking erupts, launching lava bombs that explode and ignite.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 0.5 matches the card's +0.5s block cooldown line, double the cheese card's.
            block.cdAdd = 0.5f;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat(true, "Lava bombs on block", "" + TacoKit.VolcanoBombs),
                Stat(true, "Bomb damage", "" + TacoKit.VolcanoBombDamage),
                Stat(false, "Block cooldown", "+0.5s"),
            };
        }
    }
}
