/*
 * Calling it on every client is expected: the visuals play everywhere, while the damage loop runs
 * on one peer. Hit strength scales with distance. Burn is sent through TacoNet. Knockback uses the
 * hit's direction and falloff.
 */
using UnityEngine;

namespace SquadKits.Util
{
    /// <summary>Radial damage with falloff, optional burn and knockback. Only the source's
    /// own peer applies hits, so everyone sees one authoritative hit.</summary>
    public static class Boom
    {
        public static void At(Vector3 pos, float radius, float damage, Player source,
            bool hurtSource = false, int burnStacks = 0, float knockback = 0f)
        {
            Fx.Explosion(pos, radius);

            // A null source also returns here, so a sourceless blast is visual only.
            if (source == null || !source.data.view.IsMine)
            {
                return;
            }

            foreach (Player p in PlayerManager.instance.players)
            {
                if (!p.IsAlive())
                {
                    continue;
                }
                bool isSelf = p == source;
                if (isSelf && !hurtSource)
                {
                    continue;
                }
                // Teammates are always spared; the source itself is hit only when hurtSource is
                // set.
                if (!isSelf && source != null && p.teamID == source.teamID)
                {
                    continue;
                }
                float dist = Vector2.Distance(p.transform.position, pos);
                if (dist > radius)
                {
                    continue;
                }
                // Falloff runs linearly from full strength at the centre to half at the edge. For
                // example, radius 4 and distance 2 give 0.75.
                float falloff = Mathf.Lerp(1f, 0.5f, dist / radius);
                Vector2 dir = ((Vector2)(p.transform.position - pos)).normalized;
                // A player exactly at the centre would otherwise get a zero direction, making both
                // the damage and knockback vectors zero.
                if (dir == Vector2.zero)
                {
                    dir = Vector2.up;
                }
                p.data.healthHandler.CallTakeDamage(dir * damage * falloff,
                    pos, null, source, true);
                if (burnStacks > 0)
                {
                    TacoNet.Burn(p, source, burnStacks);
                }
                if (knockback > 0f)
                {
                    p.data.healthHandler.CallTakeForce(dir * knockback * falloff,
                        ForceMode2D.Impulse);
                }
            }
        }
    }
}
