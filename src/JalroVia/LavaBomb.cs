/*
 * Spawn adds the component, whose Awake has already built the sprite and trail, and then stores
 * the launch state. Each frame Update computes the position in closed form from launch point,
 * launch velocity and elapsed time. Once the bomb is armed, it tests for colliders on the Default
 * layer and for living enemies of the owner close by. When it goes off, it calls Boom.At with two
 * burn stacks and knockback, then destroys itself; Boom decides whether damage is applied on this
 * client.
 */
using SquadKits.Util;
using UnityEngine;

namespace SquadKits.JalroVia
{
    /// <summary>
    /// An arcing lava blob for Volcano Taco. Gravity pulls it down from a launch point;
    /// it detonates on ground contact, on any enemy, or when its fuse runs out.
    /// </summary>
    public class LavaBomb : MonoBehaviour
    {
        private const float Gravity = 38f;
        private const float Fuse = 1.8f;
        private const float ArmTime = 0.12f;
        private Vector3 origin;
        private Vector2 v0;
        private Player owner;
        private float damage;
        private float t;
        private SpriteRenderer sr;
        private TrailRenderer trail;
        /// <summary>
        /// -1 marks the mask as not yet looked up; it is filled once and shared by every bomb.
        /// </summary>
        private static int groundMask = -1;

        public static void Spawn(Vector3 pos, Vector2 velocity, Player owner, float damage)
        {
            var go = new GameObject("SquadKits_LavaBomb");
            go.transform.position = pos;
            var bomb = go.AddComponent<LavaBomb>();
            bomb.origin = pos;
            bomb.v0 = velocity;
            bomb.owner = owner;
            bomb.damage = damage;
        }

        private void Awake()
        {
            if (groundMask == -1)
            {
                groundMask = LayerMask.GetMask("Default");
            }
            sr = gameObject.AddComponent<SpriteRenderer>();
            sr.sprite = Fx.Disc;
            sr.color = Palette.Lava;
            sr.sortingOrder = 999;
            transform.localScale = Vector3.one * 0.7f;

            trail = gameObject.AddComponent<TrailRenderer>();
            trail.material = Fx.Mat;
            trail.time = 0.25f;
            trail.startWidth = 0.5f;
            trail.endWidth = 0f;
            trail.startColor = Palette.Fire;
            trail.endColor = new Color(1f, 0.2f, 0f, 0f);
            trail.sortingOrder = 998;
        }

        private void Update()
        {
            t += Time.deltaTime;
            // Position is origin + v0·t − ½·g·t² with g = 38, so no Rigidbody is involved. With
            // v0.y = 22, at t = 0.5 the bomb is 11 − 4.75 = 6.25 units above its origin.
            transform.position = origin + (Vector3)(v0 * t) +
                Vector3.down * (0.5f * Gravity * t * t);

            // Flicker so it reads as molten rather than a flat blob.
            sr.color = Color.Lerp(Palette.Lava, Palette.Fire, Mathf.PingPong(t * 8f, 1f));

            // For the first 0.12 s no contact is tested, so a bomb spawned close to ground or an
            // enemy moves before it can burst.
            if (t < ArmTime)
            {
                return;
            }

            bool touchedGround = Physics2D.OverlapCircle(transform.position, 0.35f,
                groundMask) != null;
            bool touchedEnemy = false;
            foreach (Player p in PlayerManager.instance.players)
            {
                // With no owner, no player counts as an enemy, leaving ground contact and the fuse
                // as the only triggers.
                if (!p.IsAlive() || owner == null || p.teamID == owner.teamID)
                {
                    continue;
                }
                if (Vector2.Distance(p.transform.position, transform.position) < 1.2f)
                {
                    touchedEnemy = true;
                    break;
                }
            }

            if (touchedGround || touchedEnemy || t >= Fuse)
            {
                Boom.At(transform.position, TacoKit.VolcanoBombRadius, damage, owner,
                    hurtSource: false, burnStacks: 2, knockback: 2500f);
                Destroy(gameObject);
            }
        }
    }
}
