/*
 * Base item definition with a rarity and a stack size, plus sprite loading for item icons, rarity
 * frames and shop icons. Icons and frames share one static cache, filled on first use from the
 * GameItems atlas folder by either LoadIcon overload. Shop sprites have their own cache from the
 * ShopIcons folder. A missing sprite logs an error and returns null, and RarityComparer orders
 * items by rarity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    public class GameItem : Localizable
    {
        public RarityType Rarity;
        public int StackSize;

        /// <summary>
        /// Filled lazily and never cleared here; it is protected, so subclasses use the same cache.
        /// </summary>
        protected static Dictionary<string, Sprite> _sprites = null;
        private static Dictionary<string, Sprite> _shopSprites = null;

        /// <summary>
        /// Shallow copy, so reference-typed fields are shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public virtual Sprite LoadIcon()
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                // Dictionary.Add throws on two sprites with the same name, and in that case the
                // cache stays non-null but only partly filled.
                var sprites = Resources.LoadAll<Sprite>("Atlasses/GameItems");
                foreach (var sprite in sprites)
                {
                    _sprites.Add(sprite.name, sprite);
                }
            }

            // Icons are found by naming convention: an item with Id "axe" looks up the sprite
            // "axe_icon".
            var spriteName = Id + "_icon";
            if (_sprites.ContainsKey(spriteName))
            {
                return _sprites[spriteName];
            }

            Debug.LogError($"sprite with name {spriteName} is null");
            return null;
        }
        public Sprite LoadRarityIcon()
        {
            // Only uncommon, rare and mythical have frames. Any other rarity returns null without
            // logging, while a missing frame sprite is logged by LoadIcon.
            switch (Rarity)
            {
                case RarityType.uncommon:
                    return LoadIcon("slot-frame-green");
                case RarityType.rare:
                    return LoadIcon("slot-frame-blue");
                case RarityType.mythical:
                    return LoadIcon("slot-frame-purple");
            }
            return null;
        }
        /// <summary>
        /// Uses the same lazy-cache pattern as LoadIcon but with a separate dictionary, so shop
        /// sprites never enter the item icon cache.
        /// </summary>
        public static Sprite LoadShopSprite(string name)
        {
            if (_shopSprites == null)
            {
                _shopSprites = new Dictionary<string, Sprite>();
                var sprites = Resources.LoadAll<Sprite>("Atlasses/ShopIcons");
                foreach (var sprite in sprites)
                {
                    _shopSprites.Add(sprite.name, sprite);
                }
            }

            if (_shopSprites.ContainsKey(name))
            {
                return _shopSprites[name];
            }

            Debug.LogError($"sprite with name {name} is null");
            return null;
        }

        public static Sprite LoadIcon(string name)
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                var sprites = Resources.LoadAll<Sprite>("Atlasses/GameItems");
                foreach (var sprite in sprites)
                {
                    _sprites.Add(sprite.name, sprite);
                }
            }

            if (_sprites.ContainsKey(name))
            {
                return _sprites[name];
            }

            Debug.LogError($"sprite with name {name} is null");
            return null;
        }

        /// <summary>
        /// Returns 1 if itemX's rarity is declared later in RarityType, -1 if earlier, and 0 if
        /// equal, then multiplies by sortOrder. With sortOrder -1, the higher rarity sorts first.
        /// </summary>
        public static int RarityComparer(GameItem itemX, GameItem itemY, int sortOrder = 1)
        {
            var result = 0;
            if (itemX.Rarity > itemY.Rarity)
            {
                result = 1;
            }
            else if (itemX.Rarity < itemY.Rarity)
            {
                result = -1;
            }
            return result * sortOrder;
        }
    }
}
