/*
 * Slows a player for a timed coat of cheese, shown as a pulsing translucent disc. Apply merges
 * every new coat into one component. SetMult keeps movementSpeed at its uncoated value times the
 * single current multiplier. Clear and OnDestroy set that multiplier back to 1.
 */
using SquadKits.Util;
using UnityEngine;

namespace SquadKits.Burn
{
    // Coats a player in nacho cheese, slowing them. Reapplying keeps the stronger slow and the
    // longer remaining duration.
    public class CheeseCoated : MonoBehaviour
    {
        private Player player;
        private float remaining;
        private SpriteRenderer goo;
        private float appliedMult = 1f;

        public bool IsCoated => remaining > 0f;

        public static void Apply(Player target, float duration, float speedMult)
        {
            if (!target.IsAlive()) return;
            CheeseCoated c = target.gameObject.GetOrAdd<CheeseCoated>();
            // Duration and slow merge separately: a 0.5 slow with 1 s left, then a 0.7 slow for 3
            // s, leaves 0.5 lasting 3 s.
            c.remaining = Mathf.Max(c.remaining, duration);
            c.SetMult(Mathf.Min(c.appliedMult, speedMult));
        }

        private void Awake()
        {
            player = GetComponent<Player>();

            GameObject go = new GameObject("SquadKits_Cheese");
            go.transform.SetParent(transform, false);
            goo = go.AddComponent<SpriteRenderer>();
            goo.sprite = Fx.Disc;
            goo.sortingOrder = 997;
            goo.enabled = false;
        }

        private void SetMult(float mult)
        {
            // Always undo the previous multiplier before applying a new one.
            var stats = player.data.stats;
            // With speed 10 under 0.5 the speed is 5; switching to 0.4 gives 5 / 0.5 × 0.4 = 4.
            // appliedMult starts at 1, so the first call only multiplies.
            stats.movementSpeed /= appliedMult;
            stats.movementSpeed *= mult;
            appliedMult = mult;
        }

        public void Clear()
        {
            remaining = 0f;
            SetMult(1f);
            if (goo) goo.enabled = false;
        }

        private void Update()
        {
            if (remaining <= 0f) return;

            remaining -= Time.deltaTime;
            goo.enabled = true;
            goo.transform.localScale = Vector3.one * (2.6f + Mathf.Sin(Time.time * 6f) * 0.15f);
            goo.color = new Color(Palette.Cheese.r, Palette.Cheese.g, Palette.Cheese.b, 0.45f);

            // Checked after the decrement, so the slow ends in the same frame the timer runs out
            // or the player dies.
            if (remaining <= 0f || !player.IsAlive()) Clear();
        }

        private void OnDestroy()
        {
            if (player != null && player.data != null) SetMult(1f);
        }
    }
}
