/*
 * Shared read-only UI colors; RecipeElement, for one, picks White or Red for ingredient counts.
 */
using UnityEngine;

namespace SimpleUI.Inventory {
    /// <summary>
    /// Цвета интерфейса: прочность, изменения показателей, здоровье врага.
    /// </summary>
    public static class RaftColors {
        /// <summary>
        /// Channels are divided by 256f, so 255 gives about 0.996 rather than exactly 1.
        /// </summary>
        public static readonly Color Red = new Color(225 / 256f, 50 / 256f, 26 / 256f);
        public static readonly Color Yellow = new Color(255 / 256f, 169 / 256f, 24 / 256f);
        public static readonly Color Green = new Color(110 / 256f, 190 / 256f, 50 / 256f);
        public static readonly Color White = Color.white;
    }
}
