/*
 * Stand-in for the game's own types (its global namespace), written for SquadKits to run outside
 * the game: players with health, block, gun and stats, cards and how a player picks or loses one,
 * and bullets that hit. The host calls PlayerManager.Spawn, ApplyCardStats.Pick and Lose, Gun.Shoot
 * and Block.DoBlock; there is no input, physics or round logic of the game's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnboundLib.Cards;
using UnityEngine;

public class Player : MonoBehaviour
{
    public int playerID;
    public int teamID;

    public CharacterData data => GetComponent<CharacterData>();
}

public class PlayerManager
{
    public static PlayerManager instance = new PlayerManager();
    public readonly List<Player> players = new List<Player>();

    /// <summary>Host call: a player with all its parts at full health, joined to the list.</summary>
    public Player Spawn(int teamID, Vector3 position)
    {
        var go = new GameObject("Player " + players.Count, typeof(Player), typeof(CharacterData),
            typeof(HealthHandler), typeof(Block), typeof(Gun), typeof(GunAmmo), typeof(Gravity),
            typeof(CharacterStatModifiers), typeof(PhotonView));
        go.transform.position = position;
        Player player = go.GetComponent<Player>();
        player.playerID = players.Count;
        player.teamID = teamID;
        players.Add(player);
        return player;
    }
}

public class CharacterData : MonoBehaviour
{
    public float maxHealth = 100f;
    public float health = 100f;
    public bool dead;
    /// <summary>What knockback has pushed the player by.</summary>
    public Vector2 velocity;
    public readonly List<CardInfo> currentCards = new List<CardInfo>();

    public Block block => GetComponent<Block>();
    public HealthHandler healthHandler => GetComponent<HealthHandler>();
    public CharacterStatModifiers stats => GetComponent<CharacterStatModifiers>();
    public PhotonView view => GetComponent<PhotonView>();
}

public class HealthHandler : MonoBehaviour
{
    private CharacterData data => GetComponent<CharacterData>();

    public void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon,
        Player damagingPlayer, bool lethal)
    {
        Take(damage.magnitude, lethal);
    }

    public void DoDamage(Vector2 damage, Vector2 position, Color blinkColor, GameObject damagingWeapon,
        Player damagingPlayer, bool healthRemoval, bool lethal, bool ignoreBlock)
    {
        Take(damage.magnitude, lethal);
    }

    public void Heal(float amount)
    {
        data.health = Mathf.Min(data.maxHealth, data.health + amount);
    }

    public void CallTakeForce(Vector2 force, ForceMode2D mode)
    {
        data.velocity += force;
    }

    /// <summary>A hit that is not lethal leaves at least one point (or what was left).</summary>
    private void Take(float amount, bool lethal)
    {
        if (data.dead)
        {
            return;
        }
        float left = data.health - amount;
        data.health = lethal || left > 0f ? left : Mathf.Min(data.health, 1f);
        if (data.health <= 0f)
        {
            data.health = 0f;
            data.dead = true;
        }
    }
}

public class BlockTrigger
{
    public enum BlockTriggerType
    {
        Default
    }
}

public class Block : MonoBehaviour
{
    public const float BlockTime = 0.3f;
    public Action<BlockTrigger.BlockTriggerType> BlockAction;
    public float cdAdd;
    private float blockingUntil;

    public bool IsBlocking()
    {
        return Time.time < blockingUntil;
    }

    /// <summary>Host call: the player blocks now.</summary>
    public void DoBlock()
    {
        blockingUntil = Time.time + BlockTime;
        BlockAction?.Invoke(BlockTrigger.BlockTriggerType.Default);
    }
}

public class ObjectsToSpawn
{
    public GameObject AddToProjectile;
}

public class Gun : MonoBehaviour
{
    public const float BaseDamage = 55f;
    public float damage = 1f;
    public float attackSpeed = 1f;
    public ObjectsToSpawn[] objectsToSpawn;

    /// <summary>Host call: one bullet of this player's that hits the target.</summary>
    public void Shoot(Player target)
    {
        var bullet = new GameObject("Bullet", typeof(ProjectileHit));
        Player owner = GetComponent<Player>();
        bullet.GetComponent<ProjectileHit>().ownPlayer = owner;
        foreach (ObjectsToSpawn spawn in objectsToSpawn ?? new ObjectsToSpawn[0])
        {
            UnityEngine.Object.Instantiate(spawn.AddToProjectile, bullet.transform);
        }
        // The hit lands at once and in full whether or not the target is blocking, and no
        // knockback is applied. In the game, a bullet travels before it hits, a block stops its
        // damage, and a hit pushes the target back.
        target.data.healthHandler.CallTakeDamage(Vector2.down * BaseDamage * damage,
            target.transform.position, bullet, owner, true);
        foreach (RayHitEffect effect in bullet.transform.GetComponentsInChildren<RayHitEffect>())
        {
            effect.DoHitEffect(new HitInfo { transform = target.transform });
        }
        UnityEngine.Object.Destroy(bullet);
    }
}

public class GunAmmo : MonoBehaviour
{
}

public class Gravity : MonoBehaviour
{
}

public class CharacterStatModifiers : MonoBehaviour
{
    public float health = 1f;
    public float movementSpeed = 1f;
}

public class ProjectileHit : MonoBehaviour
{
    public Player ownPlayer;
}

public class HitInfo
{
    public Transform transform;
}

public enum HasToReturn
{
    canContinue
}

public abstract class RayHitEffect : MonoBehaviour
{
    public abstract HasToReturn DoHitEffect(HitInfo hit);
}

public class CardThemeColor
{
    public enum CardThemeColorType
    {
        FirepowerYellow,
        DestructiveRed,
        NatureBrown,
        DefensiveBlue,
        TechWhite,
        MagicPink
    }
}

public class CardInfoStat
{
    public enum SimpleAmount
    {
        notAssigned
    }

    public bool positive;
    public string stat;
    public string amount;
    public SimpleAmount simepleAmount;
}

public class CardInfo : MonoBehaviour
{
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    public string cardName;
    public string description;
    public Rarity rarity;
    public CardThemeColor.CardThemeColorType colorTheme;
    public CardInfoStat[] cardStats;
    public string modName;
}

/// <summary>A card's stat changes, applied to the player who picks it.</summary>
public class ApplyCardStats : MonoBehaviour
{
    /// <summary>Host call: the player takes this card.</summary>
    public void Pick(Player player)
    {
        Gun gun = player.GetComponent<Gun>();
        Gun cardGun = GetComponent<Gun>();
        float hp = GetComponent<CharacterStatModifiers>().health;
        gun.damage *= cardGun.damage;
        gun.attackSpeed *= cardGun.attackSpeed;
        player.data.maxHealth *= hp;
        player.data.health *= hp;
        player.data.block.cdAdd += GetComponent<Block>().cdAdd;
        gun.objectsToSpawn = (gun.objectsToSpawn ?? new ObjectsToSpawn[0])
            .Concat(cardGun.objectsToSpawn ?? new ObjectsToSpawn[0]).ToArray();
        player.data.currentCards.Add(GetComponent<CardInfo>());
        GetComponent<CustomCard>().OnAddCard(player, gun, player.GetComponent<GunAmmo>(), player.data,
            player.data.healthHandler, player.GetComponent<Gravity>(), player.data.block, player.data.stats);
    }

    /// <summary>Host call: the player loses this card.</summary>
    public void Lose(Player player)
    {
        player.data.currentCards.Remove(GetComponent<CardInfo>());
        GetComponent<CustomCard>().OnRemoveCard(player, player.GetComponent<Gun>(),
            player.GetComponent<GunAmmo>(), player.data, player.data.healthHandler,
            player.GetComponent<Gravity>(), player.data.block, player.data.stats);
    }
}
