using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Shop
{
    /// <summary>A World for a shop test, with the store's bridge made as the loading scene makes it.</summary>
    internal sealed class ShopWorld : System.IDisposable
    {
        private readonly World _world = new World();

        /// <summary>
        /// The bridge is created before inst is used. The flag request follows, in the same order
        /// the loading scene uses.
        /// </summary>
        public ShopWorld()
        {
            IAPHelper.Create();
            IAPHelper.inst.Request_IAPFlag();
        }

        public void Dispose()
        {
            _world.Dispose();
        }
    }

    /// <summary>
    /// What the shop tests share: the game's core, its shop window, clicks, and the native store's success callback
    /// (the stand-in's billing never pays; a completed purchase is what StoreManager.OnPurchaseSuccess is told).
    /// </summary>
    internal static class Shop
    {
        public static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        public static T Get<T>() where T : class, ISharedModule => Logic.Get<T>();

        /// <summary>A module's saved state (protected in the game), for a test to move its timestamps into the past.</summary>
        public static TState StateOf<TState>(object module) =>
            (TState)module.GetType().GetProperty("State", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(module);

        /// <summary>
        /// First throws when no definition has this id.
        /// </summary>
        public static ShopResource Res(string id) => Definitions.GetAll<ShopResource>().First(r => r.id == id);

        public static ShopManagerUI OpenShop()
        {
            global::SimpleUI.SimpleUI.Instance.Show<ShopManagerUI>();
            // One frame passes after Show before the window is fetched and its tabs are read.
            World.Frames(1);
            return global::SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>();
        }

        /// <summary>The player taps the tab, and its contents show.</summary>
        public static Transform ShowTab(ShopManagerUI shop, ShopManagerUI.ShopType type)
        {
            // Setting isOn raises the toggle's change event, as a tap would.
            shop.GetShopContents().GetToggle(type).isOn = true;
            return Tab(shop, type);
        }

        public static Transform Tab(ShopManagerUI shop, ShopManagerUI.ShopType type) => shop.GetShopContents().GetShopContent(type);

        /// <summary>
        /// Only direct children, in sibling order.
        /// </summary>
        public static List<Transform> Cards(Transform tab) => Enumerable.Range(0, tab.childCount).Select(tab.GetChild).ToList();

        /// <summary>The object at a path of child names under root ("" is root itself).</summary>
        public static Transform Find(Component root, string path)
        {
            var found = root.transform;
            // RemoveEmptyEntries makes "" and stray slashes resolve to root. An unknown name makes
            // First throw; duplicate names resolve to the first match.
            foreach (var name in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
            {
                found = Cards(found).First(child => child.name == name);
            }

            return found;
        }

        /// <summary>Taps a visible button once its window has slid in (the player cannot tap a hidden one).</summary>
        public static void Click(Component root, string path)
        {
            // Waits eight frames first, so callers need not wait for a window to slide in before
            // clicking.
            World.Frames(8);
            var button = Find(root, path).GetComponent<Button>();
            Assert.True(button.gameObject.activeInHierarchy, path + " is hidden");
            Tests.Controls.Hud.Tap(button.gameObject);
        }

        public static string Text(Component root, string path) => Find(root, path).GetComponent<global::TMPro.TMP_Text>().text;

        /// <summary>The native store reports the product paid, as UnitySendMessage does after a real payment.</summary>
        public static void StorePays(string inappId) => StoreManager.Instance.OnPurchaseSuccess(inappId.ToLower());

        public static int Mail(string itemId) => Get<global::ConcreteSharedLogic.Modules.MailStorageModule>().GetItemCountByID(itemId);

        /// <summary>The lines the game logs from now on (analytics events are logged as "Analytics Name (args)").</summary>
        public static List<string> Log()
        {
            var lines = new List<string>();
            // The threaded event also catches lines logged off the main thread. Only messages
            // logged after this call are collected.
            Application.logMessageReceivedThreaded += (message, stack, type) => lines.Add(message);
            return lines;
        }
    }
}
