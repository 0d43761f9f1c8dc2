/*
 * The start: plays the part of the game and its loader on the stand-ins in stubs/. It loads the
 * plug-in, places a floor and two players (P0 on team 0, P1 on team 1), runs the game-start hook,
 * then runs the steps given as arguments, each followed by one frame, and prints the players'
 * state and the live effect objects after each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using SquadKits.Burn;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;

namespace SquadKits.Example
{
    public static class Program
    {
        /// <summary>
        /// A frame is 0.02 seconds of game time; Main steps one after every step, so due invokes
        /// and coroutine steps have run once before Print shows the result.
        /// </summary>
        private const float Frame = 1f / 50f;
        /// <summary>
        /// Steps whose second word must name a spawned player; Run rejects these before it looks at
        /// the card.
        /// </summary>
        private static readonly string[] playerSteps = { "pick", "lose", "shoot", "block", "hurt" };
        private static readonly List<Player> players = new List<Player>();

        public static void Main(string[] args)
        {
            // AddComponent runs the plug-in's Awake at once; the Step after it runs its Start
            // before anything else is placed.
            new GameObject("Loader").AddComponent<SquadKitsPlugin>();
            Engine.Step(Frame);
            BepInPlugin info = typeof(SquadKitsPlugin).GetCustomAttribute<BepInPlugin>();
            Console.WriteLine("Loaded " + info.Name + " " + info.Version);

            // The floor box is centred at y -5.5 and is 10 high, so its top edge lies at y -0.5,
            // just under both players, who stand at y 0.
            var floor = new GameObject("Floor", typeof(BoxCollider2D));
            floor.transform.position = new Vector3(0f, -5.5f, 0f);
            floor.GetComponent<BoxCollider2D>().size = new Vector2(100f, 10f);
            // Spawn numbers players in the order they are added, so P0 and P1 sit at list index 0
            // and 1, which is what Run's player number indexes.
            players.Add(PlayerManager.instance.Spawn(0, new Vector3(0f, 0f, 0f)));
            players.Add(PlayerManager.instance.Spawn(1, new Vector3(2.5f, 0f, 0f)));
            // The stub's RunHook drives each handler to its end before returning, so all
            // game-start work is done before the first step.
            GameModeManager.RunHook(GameModeHooks.HookGameStart);

            foreach (string step in args)
            {
                Console.WriteLine("> " + step);
                Run(step.Split(' '));
                Engine.Step(Frame);
                Print();
            }
        }

        private static void Run(string[] words)
        {
            // Null unless the second word parses as an index into players: with two players only 0
            // and 1 match, so 'shoot 2' or 'shoot x' reports an unknown player.
            Player player = words.Length > 1 && int.TryParse(words[1], out int n) && n >= 0 &&
                n < players.Count ? players[n] : null;
            // Everything after the player number: 'hurt 1 30' gives '30' and 'pick 0 A B' gives 'A
            // B', which must match a card title in full and with the same case.
            string rest = string.Join(" ", words.Skip(2));
            CardInfo card = CustomCard.cards.FirstOrDefault(c => c.cardName == rest);
            if (playerSteps.Contains(words[0]) && player == null)
            {
                Console.WriteLine("unknown player: " + (words.Length > 1 ? words[1] : ""));
            }
            else if ((words[0] == "pick" || words[0] == "lose") && card == null)
            {
                Console.WriteLine("unknown card: " + rest);
            }
            else if (words[0] == "pick")
            {
                card.GetComponent<ApplyCardStats>().Pick(player);
            }
            else if (words[0] == "lose")
            {
                card.GetComponent<ApplyCardStats>().Lose(player);
            }
            else if (words[0] == "shoot")
            {
                player.GetComponent<Gun>().Shoot(players.First(p => p != player));
            }
            else if (words[0] == "block")
            {
                player.data.block.DoBlock();
            }
            else if (words[0] == "hurt" && float.TryParse(rest, out float hurt))
            {
                player.data.healthHandler.CallTakeDamage(Vector2.down * hurt, player.transform.position,
                    null, null, true);
            }
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds))
            {
                // The frame after every step is the last of these.
                for (int i = 1; i < Math.Round(seconds / Frame); i++)
                {
                    // For 'wait 1', Math.Round(1 / 0.02) is 50, so this loop steps 49 frames and
                    // Main's frame after the step makes 50; 'wait 0' steps none here.
                    Engine.Step(Frame);
                }
            }
            else if (words[0] == "point")
            {
                foreach (Player p in players)
                {
                    // Each listed player is revived at full health before the point-start hook, so
                    // its handlers start from living, unhurt players.
                    p.data.dead = false;
                    p.data.health = p.data.maxHealth;
                }
                GameModeManager.RunHook(GameModeHooks.HookPointStart);
            }
            else if (words[0] == "cards")
            {
                foreach (CardInfo c in CustomCard.cards)
                {
                    Console.WriteLine(c.cardName + " | " + c.rarity + " | " + c.colorTheme + " | " + c.modName +
                        " | " + c.description + " | " + string.Join("; ", c.cardStats.Select(s =>
                        (s.positive ? "+ " : "- ") + s.stat + " " + s.amount)));
                }
            }
            else
            {
                Console.WriteLine("unknown step: " + string.Join(" ", words));
            }
        }

        private static void Print()
        {
            foreach (Player p in players)
            {
                // Either part may be missing until something adds it; a missing burn prints 0
                // stacks and a missing cheese prints no.
                BurnStatus burn = p.GetComponent<BurnStatus>();
                CheeseCoated cheese = p.GetComponent<CheeseCoated>();
                Console.WriteLine(string.Format(
                    "P{0} team {1} hp {2:0.0}/{3:0.0} {4} burn {5} cheese {6} speed {7:0.00} damage {8:0.00} " +
                    "attack speed {9:0.00} cdAdd {10:0.00}",
                    p.playerID, p.teamID, p.data.health, p.data.maxHealth, p.data.dead ? "dead" : "alive",
                    burn != null ? burn.Stacks : 0, cheese != null && cheese.IsCoated ? "yes" : "no",
                    p.data.stats.movementSpeed, p.GetComponent<Gun>().damage,
                    p.GetComponent<Gun>().attackSpeed, p.data.block.cdAdd));
            }
            // Counts live objects, children included, whose name starts with SquadKits_, one entry
            // per name: two objects of one name print as that name followed by 2.
            Console.WriteLine("effects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>()
                .Select(t => t.name).Where(name => name.StartsWith("SquadKits_"))
                .GroupBy(name => name).Select(g => g.Key + " " + g.Count())));
        }
    }
}
