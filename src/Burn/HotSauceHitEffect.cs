/*
 * A projectile hit effect that adds burn stacks to a non-blocking enemy of the shooter, using the
 * shooter's TacoKit StacksPerHit or a default of two. Every path returns canContinue, so the
 * projectile's other hit effects still run.
 */
using SquadKits.JalroVia;

namespace SquadKits.Burn
{
    /// <summary>
    /// Applies burn to an enemy hit by a projectile. Only the first effect on a
    /// projectile acts, so a shot burns once rather than once per attached effect.
    /// </summary>
    public class HotSauceHitEffect : RayHitEffect
    {
        public override HasToReturn DoHitEffect(HitInfo hit)
        {
            if (hit.transform == null)
            {
                return HasToReturn.canContinue;
            }
            ProjectileHit projectileHit = GetComponentInParent<ProjectileHit>();
            if (projectileHit == null)
            {
                return HasToReturn.canContinue;
            }
            // Every copy searches from the same ProjectileHit, so they all agree on which one
            // comes first.
            HotSauceHitEffect[] effects =
                projectileHit.GetComponentsInChildren<HotSauceHitEffect>();
            if (effects.Length > 0 && effects[0] != this)
            {
                return HasToReturn.canContinue;
            }

            Player target = hit.transform.GetComponentInParent<Player>();
            Player owner = projectileHit.ownPlayer;
            if (target == null || owner == null || target == owner)
            {
                return HasToReturn.canContinue;
            }
            if (target.teamID == owner.teamID)
            {
                return HasToReturn.canContinue;
            }
            if (target.data.block.IsBlocking())
            {
                return HasToReturn.canContinue;
            }

            TacoKit kit = owner.GetComponent<TacoKit>();
            // Applied directly on this client rather than sent through TacoNet.
            BurnStatus.Apply(target, owner,
                kit != null ? kit.StacksPerHit : TacoKit.StacksPerHotSauce);
            return HasToReturn.canContinue;
        }
    }
}
