/*
 * Keeps the card titles as constants, so each card's GetTitle and TacoKit's Recount use a string
 * defined in one place.
 */
namespace SquadKits.JalroVia
{
    public static class TacoNames
    {
        public const string HotSauce = "Hot Sauce Packet";
        public const string Diablo = "Diablo Sauce";
        public const string Crunchwrap = "Crunchwrap Supreme";
        public const string Bell = "Ring The Bell";
        public const string Fourthmeal = "Fourthmeal";
        public const string LiveMas = "Live Mas";
        public const string RunBorder = "Run For The Border";
        public const string FireRoasted = "Fire Roasted";
        /// <summary>
        /// The exclamation mark is part of the title as shown.
        /// </summary>
        public const string SayCheese = "Say Cheese!";
        public const string Volcano = "Volcano Taco";
    }
}
