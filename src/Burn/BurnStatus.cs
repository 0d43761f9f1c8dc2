/*
 * Tracks stacking fire on one player. Damage comes on a fast tick, and stacks are lost on a slower
 * decay clock. A child sprite shows the fire. Apply attaches the component and routes through Add,
 * which caps the stacks, records the newest source and notifies that source's TacoKit. Update then
 * drives Tick, which reads the source's kit for multipliers and reports enemy burn back to it.
 * Consume and Clear both empty the stacks, but only Clear also forgets the source and hides the
 * sprite.
 */
using SquadKits.JalroVia;
using SquadKits.Util;
using UnityEngine;

namespace SquadKits.Burn
{
    // Stacking fire. Lives on any player and deals its own periodic damage.
    public class BurnStatus : MonoBehaviour
    {
        /// <summary>
        /// Stacks above the cap are dropped: 19 stacks plus a 3-stack hit gives 20, not 22.
        /// </summary>
        public const int MaxStacks = 20;
        public const float TickInterval = 0.5f;
        public const float DamagePerStackPerTick = 1.5f; // 2 stacks is ~6 dmg/sec
        public const float DecayInterval = 1f;

        private Player player;
        private float tickTimer;
        private float decayTimer;
        private SpriteRenderer flame;

        public int Stacks { get; private set; }
        public bool IsBurning => Stacks > 0;
        public Player LastSource { get; private set; }

        public static void Apply(Player target, Player source, int stacks)
        {
            // A dead target or a non-positive count does nothing, so a zero-stack hit never
            // attaches the component.
            if (!target.IsAlive() || stacks <= 0) return;
            target.gameObject.GetOrAdd<BurnStatus>().Add(source, stacks);
        }

        private void Awake()
        {
            player = GetComponent<Player>();

            GameObject go = new GameObject("SquadKits_Flame");
            go.transform.SetParent(transform, false);
            flame = go.AddComponent<SpriteRenderer>();
            flame.sprite = Fx.Disc;
            // A higher sorting order than the cheese disc's 997 draws the flame above it.
            flame.sortingOrder = 998;
            flame.enabled = false;
        }

        private void Add(Player source, int amount)
        {
            // tickTimer resets only when ignition starts from zero, so hits during a burn keep the
            // tick rhythm, and the first tick lands half a second after ignition. Each hit also
            // restarts the decay clock, so hits less than a second apart stop decay. The newest
            // hitter becomes LastSource, and its multipliers then apply to every stack.
            int before = Stacks;
            Stacks = Mathf.Min(MaxStacks, Stacks + amount);
            LastSource = source;
            decayTimer = 0f;
            if (before == 0) tickTimer = 0f;

            // A null source or burn applied to oneself does not notify any kit.
            if (source != null && source != player)
            {
                TacoKit kit = source.GetComponent<TacoKit>();
                kit?.OnBurnApplied(player, this);
            }
        }

        public int Consume()
        {
            // LastSource and the sprite are left as they are; Update hides the sprite on its next
            // frame with no stacks.
            int s = Stacks;
            Stacks = 0;
            return s;
        }

        public void Clear()
        {
            Stacks = 0;
            LastSource = null;
            if (flame) flame.enabled = false;
        }

        private void Update()
        {
            // With no stacks neither timer advances.
            if (Stacks <= 0)
            {
                if (flame.enabled) flame.enabled = false;
                return;
            }
            if (!player.IsAlive()) { Clear(); return; }

            tickTimer += Time.deltaTime;
            // The loop catches up when one frame spans several intervals: a 1.1 s frame gives two
            // ticks and carries 0.1 s over.
            while (tickTimer >= TickInterval && Stacks > 0)
            {
                tickTimer -= TickInterval;
                Tick();
            }

            // Fire burns out over time on its own.
            decayTimer += Time.deltaTime;
            if (decayTimer >= DecayInterval)
            {
                // Subtracting keeps leftover time, and at most one stack decays per frame even on
                // a long frame.
                decayTimer -= DecayInterval;
                Stacks = Mathf.Max(0, Stacks - 1);
            }

            flame.enabled = Stacks > 0;
            // The disc is 0.56 wide at 1 stack and 1.7 at 20, and it rises as it grows. Its colour
            // moves from Fire to Lava by Stacks/20, so 10 stacks sits halfway, and alpha is scaled
            // by 0.85.
            float size = 0.5f + Stacks * 0.06f;
            float flicker = 1f + Mathf.Sin(Time.time * 25f) * 0.08f;
            flame.transform.localPosition = new Vector3(0f, 1.4f + size * 0.3f, 0f);
            flame.transform.localScale = Vector3.one * size * flicker;
            flame.color = Color.Lerp(Palette.Fire, Palette.Lava, Stacks / (float)MaxStacks) * new Color(1f, 1f, 1f, 0.85f);
        }

        private void Tick()
        {
            Player source = LastSource;
            TacoKit kit = source != null ? source.GetComponent<TacoKit>() : null;

            // All stacks hurt together: 4 stacks with no kit deal 1.5 × 4 = 6 per tick, 12 per
            // second.
            float damage = DamagePerStackPerTick * Stacks * (kit != null ? kit.BurnDamageMult : 1f);
            bool self = source == player;
            // Self-burn multiplies by both the player's own BurnDamageMult and SelfBurnTakenMult.
            if (self && kit != null) damage *= kit.SelfBurnTakenMult;

            // Your own burn can't finish you off.
            player.data.healthHandler.DoDamage(
                Vector2.down * damage,
                player.transform.position,
                Palette.Fire,
                null,
                source,
                true,
                !self,
                false
            );

            // Only burn on another player is reported back, carrying the damage after multipliers.
            if (!self && kit != null) kit.OnBurnTick(player, damage);
        }
    }
}
