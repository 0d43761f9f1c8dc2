/*
 * Each public method packs a player ID and its values into an UnboundLib RPC. The matching private
 * handler runs on every client, resolves the ID back to a Player and applies burn, cheese slow or
 * healing locally. A source of -1 encodes null, which Find turns back into null.
 */
using SquadKits.Burn;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace SquadKits.Util
{
    /// <summary>State changes that should be the same on all clients (burn, cheese slow,
    /// heals) are sent through here as RPCs and applied on every client.</summary>
    public static class TacoNet
    {
        public static void Burn(Player target, Player source, int stacks)
        {
            NetworkingManager.RPC(typeof(TacoNet), nameof(RPC_Burn),
                target.playerID, source != null ? source.playerID : -1, stacks);
        }

        public static void Cheese(Player target, float duration, float speedMult)
        {
            NetworkingManager.RPC(typeof(TacoNet), nameof(RPC_Cheese),
                target.playerID, duration, speedMult);
        }

        public static void Heal(Player target, float amount)
        {
            NetworkingManager.RPC(typeof(TacoNet), nameof(RPC_Heal),
                target.playerID, amount);
        }

        [UnboundRPC]
        private static void RPC_Burn(int targetId, int sourceId, int stacks)
        {
            // An ID with no matching player in this client's list makes the handler do nothing.
            Player target = Find(targetId);
            if (target != null)
            {
                // The source may resolve to null and is passed to BurnStatus.Apply as is.
                BurnStatus.Apply(target, Find(sourceId), stacks);
            }
        }

        [UnboundRPC]
        private static void RPC_Cheese(int targetId, float duration, float speedMult)
        {
            Player target = Find(targetId);
            if (target != null)
            {
                CheeseCoated.Apply(target, duration, speedMult);
            }
        }

        [UnboundRPC]
        private static void RPC_Heal(int targetId, float amount)
        {
            Player target = Find(targetId);
            // Dead players are not healed, and the green burst plays only when a heal happens.
            if (target == null || !target.IsAlive())
            {
                return;
            }
            target.data.healthHandler.Heal(amount);
            Fx.Burst(target.transform.position, 2.2f, new Color(0.4f, 1f, 0.4f, 0.5f), 0.4f);
        }

        /// <summary>
        /// Linear scan of the current player list; negative IDs return null without searching.
        /// </summary>
        private static Player Find(int id)
        {
            if (id < 0)
            {
                return null;
            }
            foreach (Player p in PlayerManager.instance.players)
            {
                if (p.playerID == id)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
