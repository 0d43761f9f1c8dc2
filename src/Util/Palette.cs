/*
 * Static readonly colours that Fx, LavaBomb and TacoKit read, so explosions, bomb trails and
 * flashes share one tint; Flash's alpha below one leaves it slightly see-through.
 */
using UnityEngine;

namespace SquadKits.Util
{
    /// <summary>Shared colours for the effects: fire is orange, lava a deeper red-orange,
    /// cheese yellow, flashes white and heals green.</summary>
    public static class Palette
    {
        public static readonly Color Fire = new Color(1f, 0.45f, 0.05f, 1f);
        public static readonly Color Lava = new Color(1f, 0.2f, 0f, 1f);
        public static readonly Color Cheese = new Color(1f, 0.78f, 0.1f, 1f);
        public static readonly Color Flash = new Color(1f, 1f, 1f, 0.9f);
        public static readonly Color Heal = new Color(0.4f, 1f, 0.4f, 1f);
    }
}
