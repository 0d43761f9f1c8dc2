/*
 * Card counts come from the player's held cards, refreshed every quarter second, and drive every
 * effect here. Update runs on every client and applies the RunBorder speed multiplier; only the
 * owning client then banks FireRoasted regen and triggers Fourthmeal heals through TacoNet. Block
 * events, subscribed in Start, fire the LiveMas, SayCheese and Volcano effects: visuals play on
 * each client, while damage, self-harm and status changes go out only from the owner.
 * OnBurnApplied and OnBurnTick are public entry points that take burn events for Bell and
 * Crunchwrap.
 */
using SquadKits.Burn;
using SquadKits.Util;
using UnityEngine;

namespace SquadKits.JalroVia
{
    /// <summary>
    /// Tallies the taco cards a player holds and runs their effects: burn stacks on hit,
    /// burn lifesteal and detonation, low-health heals, speed and regen while burning,
    /// and the block-triggered blasts.
    /// </summary>
    public class TacoKit : MonoBehaviour
    {
        public const int StacksPerHotSauce = 2;
        public const int StacksPerDiablo = 3;
        public const float DiabloDamageBonus = 0.5f;   // burn damage, per Diablo stack

        public const float CrunchwrapLifesteal = 0.6f; // burn damage returned as healing

        public const int BellThreshold = 6;            // burn stacks to trigger
        public const float BellDamagePerStack = 7f;
        public const float BellRadius = 3.5f;

        public const float FourthmealThreshold = 0.35f;
        public const float FourthmealHeal = 0.6f;      // of max HP
        public const float FourthmealCooldown = 18f;

        public const float LiveMasSelfDamage = 0.1f;   // of own max HP
        public const int LiveMasSelfBurn = 3;
        public const float LiveMasDamage = 35f;
        public const float LiveMasRadius = 4.5f;

        public const float BorderSpeedBonus = 0.5f;    // while self-burning

        public const float RoastedRegen = 0.06f;       // of max HP/sec while self-burning

        public const float CheeseRadius = 7f;
        public const float CheeseDuration = 3f;
        public const float CheeseSlow = 0.5f;
        public const int CheeseBurn = 4;
        public const float CheeseDamage = 10f;

        public const int VolcanoBombs = 5;
        public const float VolcanoBombDamage = 22f;
        public const float VolcanoBombRadius = 2.8f;

        public int HotSauce;
        public int Diablo;
        public int Crunchwrap;
        public int Bell;
        public int Fourthmeal;
        public int LiveMas;
        public int RunBorder;
        public int FireRoasted;
        public int SayCheese;
        public int Volcano;

        private Player player;
        private BurnStatus burn;
        /// <summary>
        /// Counts down to the next Recount; it starts at zero, so the first Update recounts.
        /// </summary>
        private float recountTimer;
        /// <summary>
        /// The Time.time at which Fourthmeal may fire again; zero means it is ready now.
        /// </summary>
        private float fourthmealReadyAt;
        /// <summary>
        /// The multiplier currently folded into movementSpeed, kept so it can be undone later.
        /// </summary>
        private float speedApplied = 1f;
        /// <summary>
        /// Regen accumulated but not yet sent, so heals go out in chunks rather than every frame.
        /// </summary>
        private float regenBank;

        public int StacksPerHit
        {
            // At least one stack per hit even with no sauce cards. For example, one HotSauce plus
            // one Diablo gives 2 + 3 = 5.
            get { return Mathf.Max(1, HotSauce * StacksPerHotSauce + Diablo * StacksPerDiablo); }
        }

        public float BurnDamageMult
        {
            // Each Diablo copy adds half, so two copies give 1 + 2 × 0.5 = 2.
            get { return 1f + Diablo * DiabloDamageBonus; }
        }

        public float SelfBurnTakenMult
        {
            get { return FireRoasted > 0 ? 0.5f : 1f; }
        }

        private bool Burning
        {
            get { return burn != null && burn.IsBurning; }
        }

        private bool IsMine
        {
            get { return player.data.view.IsMine; }
        }

        private void Start()
        {
            player = GetComponent<Player>();
            // Unsubscribed in OnDestroy, so the block component never calls into a destroyed kit.
            player.data.block.BlockAction += OnBlock;
            Recount();
        }

        private void OnDestroy()
        {
            if (player == null)
            {
                return;
            }
            if (player.data != null && player.data.block != null)
            {
                player.data.block.BlockAction -= OnBlock;
            }
            SetSpeed(1f);
        }

        /// <summary>Called at round start so Fourthmeal's cooldown and the applied speed
        /// don't carry across rounds.</summary>
        public void ResetRound()
        {
            fourthmealReadyAt = 0f;
            regenBank = 0f;
            SetSpeed(1f);
        }

        /// <summary>Count held taco cards by name.</summary>
        public void Recount()
        {
            // All counts are zeroed first, so cards no longer held drop out. Matching is by exact
            // card name, and unknown names are ignored.
            HotSauce = Diablo = Crunchwrap = Bell = Fourthmeal =
                LiveMas = RunBorder = FireRoasted = SayCheese = Volcano = 0;
            foreach (CardInfo card in player.data.currentCards)
            {
                switch (card.cardName)
                {
                    case TacoNames.HotSauce: HotSauce++; break;
                    case TacoNames.Diablo: Diablo++; break;
                    case TacoNames.Crunchwrap: Crunchwrap++; break;
                    case TacoNames.Bell: Bell++; break;
                    case TacoNames.Fourthmeal: Fourthmeal++; break;
                    case TacoNames.LiveMas: LiveMas++; break;
                    case TacoNames.RunBorder: RunBorder++; break;
                    case TacoNames.FireRoasted: FireRoasted++; break;
                    case TacoNames.SayCheese: SayCheese++; break;
                    case TacoNames.Volcano: Volcano++; break;
                    default: break;
                }
            }
        }

        private void Update()
        {
            recountTimer -= Time.deltaTime;
            if (recountTimer <= 0f)
            {
                recountTimer = 0.25f;
                Recount();
            }

            if (burn == null)
            {
                // Looked up each frame until found, because the burn component may be attached
                // after the kit.
                burn = GetComponent<BurnStatus>();
            }

            // Runs before the ownership check, so every client applies the same speed; when the
            // player is dead or not burning, the multiplier goes back to 1.
            SetSpeed(Burning && player.IsAlive() ? 1f + RunBorder * BorderSpeedBonus : 1f);

            if (!player.IsAlive() || !IsMine)
            {
                return;
            }

            if (Burning && FireRoasted > 0)
            {
                // Regen is 6% of max HP per second per FireRoasted copy. With 100 max HP and one
                // copy that is 6 HP/s, so the 1.5 HP threshold sends a heal about every quarter
                // second.
                regenBank += player.MaxHp() * RoastedRegen * FireRoasted * Time.deltaTime;
                if (regenBank >= player.MaxHp() * 0.015f)
                {
                    TacoNet.Heal(player, regenBank);
                    regenBank = 0f;
                }
            }

            if (Fourthmeal > 0 && Time.time >= fourthmealReadyAt &&
                player.data.health < player.MaxHp() * FourthmealThreshold)
            {
                // The cooldown shrinks with copies: two Fourthmeal cards give 18 / 2 = 9 s. The
                // heal is 60% of max HP and fires only below 35% health.
                fourthmealReadyAt = Time.time + FourthmealCooldown / Fourthmeal;
                TacoNet.Heal(player, player.MaxHp() * FourthmealHeal);
            }
        }

        /// <summary>Holds a speed multiplier and applies it relative to the current
        /// movement speed.</summary>
        private void SetSpeed(float mult)
        {
            // Skipping an unchanged multiplier keeps the divide-and-multiply from running every
            // frame; player is null until Start sets it.
            if (Mathf.Approximately(mult, speedApplied) || player == null)
            {
                return;
            }
            var s = player.data.stats;
            // Dividing out the old multiplier before applying the new one keeps other changes to
            // movementSpeed. For example, base 1 with one RunBorder becomes 1.5 while burning and
            // returns to 1.5 / 1.5 = 1 afterwards.
            s.movementSpeed /= speedApplied;
            s.movementSpeed *= mult;
            speedApplied = mult;
        }

        /// <summary>Ring The Bell: a burn that reaches the threshold detonates.</summary>
        public void OnBurnApplied(Player target, BurnStatus targetBurn)
        {
            if (Bell <= 0 || targetBurn.Stacks < BellThreshold)
            {
                return;
            }
            // Consume's return value is the number of stacks detonated. For example, 8 stacks with
            // two Bell copies deal 8 × 7 × 1.5 = 84 damage in a radius of 3.5 + 0.5 = 4.
            int burned = targetBurn.Consume();
            float dmg = burned * BellDamagePerStack * (1f + 0.5f * (Bell - 1));
            Boom.At(target.transform.position, BellRadius + 0.5f * (Bell - 1), dmg,
                player, hurtSource: false, burnStacks: 0, knockback: 4000f);
        }

        /// <summary>Crunchwrap: burn damage heals its source.</summary>
        public void OnBurnTick(Player victim, float damage)
        {
            if (Crunchwrap <= 0 || !player.IsAlive())
            {
                return;
            }
            // Heals directly on this client rather than through TacoNet; 10 burn damage with one
            // copy heals 10 × 0.6 = 6.
            player.data.healthHandler.Heal(damage * CrunchwrapLifesteal * Crunchwrap);
        }

        /// <summary>A block triggers Live Mas, Say Cheese and Volcano Taco.</summary>
        private void OnBlock(BlockTrigger.BlockTriggerType trigger)
        {
            // Runs on each client where BlockAction fires; each effect below gates its gameplay
            // parts behind IsMine itself.
            if (!player.IsAlive())
            {
                return;
            }
            Vector3 pos = player.transform.position;

            if (LiveMas > 0)
            {
                DoLiveMas(pos);
            }
            if (SayCheese > 0)
            {
                DoSayCheese(pos);
            }
            if (Volcano > 0)
            {
                DoVolcano(pos);
            }
        }

        private void DoLiveMas(Vector3 pos)
        {
            // Boom.At must run on every client for the visuals and applies damage only on the
            // owner, so it sits before the IsMine return.
            Boom.At(pos, LiveMasRadius, LiveMasDamage * LiveMas, player,
                hurtSource: false, burnStacks: 0, knockback: 6000f);
            if (!IsMine)
            {
                return;
            }
            // Self-damage is 10% of max HP. The self-burn, 3 stacks per copy, goes through TacoNet
            // so every client records it.
            player.data.healthHandler.CallTakeDamage(Vector2.down *
                player.MaxHp() * LiveMasSelfDamage, pos, null, player, false);
            TacoNet.Burn(player, player, LiveMasSelfBurn * LiveMas);
        }

        private void DoSayCheese(Vector3 pos)
        {
            // The radius grows one unit per extra copy, so three copies give 7 + 2 = 9.
            float radius = SayCheese > 1 ? CheeseRadius + (SayCheese - 1) : CheeseRadius;
            Fx.Burst(pos, radius, Palette.Flash, 0.18f);
            Fx.Ring(pos, radius, Palette.Cheese, 0.4f, 0.5f);
            if (!IsMine)
            {
                return;
            }
            foreach (Player p in PlayerManager.instance.players)
            {
                if (!p.IsAlive() || p.teamID == player.teamID)
                {
                    continue;
                }
                if (Vector2.Distance(p.transform.position, pos) > radius)
                {
                    continue;
                }
                // Each enemy in range takes 10 damage and 4 burn stacks per copy, plus a fixed 3 s
                // slow at multiplier 0.5 sent through TacoNet.
                p.data.healthHandler.CallTakeDamage(Vector2.up * CheeseDamage * SayCheese,
                    p.transform.position, null, player, true);
                TacoNet.Cheese(p, CheeseDuration, CheeseSlow);
                TacoNet.Burn(p, player, CheeseBurn * SayCheese);
            }
        }

        private void DoVolcano(Vector3 pos)
        {
            // Two extra bombs per extra copy, so two Volcano cards launch 7.
            int bombs = VolcanoBombs + 2 * (Volcano - 1);
            Fx.Burst(pos, 2.5f, new Color(1f, 0.3f, 0f, 0.8f), 0.3f);
            for (int i = 0; i < bombs; i++)
            {
                // Fan across the upper arc.
                float t = bombs == 1 ? 0.5f : i / (float)(bombs - 1);
                // Angles spread evenly from 55° to 125° around straight up. With 5 bombs they are
                // 55, 72.5, 90, 107.5 and 125 degrees.
                float angle = Mathf.Lerp(55f, 125f, t) * Mathf.Deg2Rad;
                // Launch speed reuses the bomb-damage constant: 22 on even indices and 28 on odd
                // ones.
                float power = VolcanoBombDamage + (i % 2) * 6f;
                Vector2 v = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * power;
                // Each bomb starts 0.8 units above the blocker and deals 22 × (1 + 0.25 per extra
                // copy), for example 27.5 with two copies.
                LavaBomb.Spawn(pos + Vector3.up * 0.8f, v, player,
                    VolcanoBombDamage * (1f + 0.25f * (Volcano - 1)));
            }
        }
    }
}
