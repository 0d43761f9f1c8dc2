/*
 * Extension helpers used by the effect and kit code: fetch or attach a component, test whether a
 * player is alive, and read a player's max health.
 */
using UnityEngine;

namespace SquadKits.Util
{
    public static class Ext
    {
        /// <summary>Fetch a component, attaching it if missing.</summary>
        public static T GetOrAdd<T>(this GameObject go) where T : Component
        {
            T c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        public static bool IsAlive(this Player p)
        {
            // A player whose object is inactive in the hierarchy counts as not alive, the same as
            // a null, data-less or dead one.
            return p != null && p.data != null && !p.data.dead && p.gameObject.activeInHierarchy;
        }

        public static float MaxHp(this Player p)
        {
            return p.data.maxHealth;
        }
    }
}
