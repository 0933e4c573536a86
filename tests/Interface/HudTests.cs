using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft.CraftNotifications;
using SimpleUI.Inventory;
using TMPro;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Interface
{
    public class HudTests
    {
        private static T Module<T>() where T : class, global::SharedLogic.Core.ISharedModule
        {
            return UnitySharedLogic.Instance.SharedLogic.Get<T>();
        }

        private static HUDView ShowHud()
        {
            GameLocalization.ChangeLanguage(GameLocalization.LanguageType.en);
            SimpleUI.SimpleUI.Instance.Show<HUDView>();
            return SimpleUI.SimpleUI.Instance.Get<HUDView>();
        }

        private static NotificationView Notification(HUDView hud, NotifType type)
        {
            return hud.GetComponentsInChildren<NotificationView>(true).Single(v => v.NotifType == type);
        }

        private static int Equip(string id, EquipType slot)
        {
            Module<PlayerInventoryModule>().Add(id, 1);
            var index = Module<PlayerInventoryModule>().GetAllElements().FindIndex(s => s.ItemId == id);
            if (slot == EquipType.weapon)
            {
                Module<EquipmentModule>().EquipWeapon(PlayerInventoryModule.PlayerInventoryId, index);
            }
            else
            {
                Module<EquipmentModule>().EquipArmor(PlayerInventoryModule.PlayerInventoryId, index, slot);
            }

            return Definitions.Get<GameItem>(id) is ToolsGameItem tool ? tool.Durability : 0;
        }

        // J179: the HUD's inventory button opens the inventory with the player's doll.
        [Fact]
        public void HudInventoryButton_OpensTheInventoryWithThePlayerDoll()
        {
            using (new World())
            {
                var hud = ShowHud();
                World.Frames(1);

                Fields.Get<Button>(hud, "_inventoryButton").onClick.Invoke();

                var inventory = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
                Assert.True(inventory.gameObject.activeInHierarchy);
                Assert.Equal(InventoryViewContext.PlayerDoll, inventory.CurrentContext);
                Assert.True(Fields.Get<PlayerSlotsView>(inventory, "_playerSlotsView").gameObject.activeSelf);
            }
        }

        // J180: a notice posted through HUDView.Notify slides in, stays and fades out.
        [Fact]
        public void Notify_ShowsTheTextOnTheSmallNotice_ThenFadesItOut()
        {
            using (new World())
            {
                var small = Notification(ShowHud(), NotifType.Small);
                var group = Fields.Get<CanvasGroup>(small, "_canvasGroup");

                HUDView.Notify("A chest nearby");
                Assert.Equal("A chest nearby", Fields.Get<TextMeshProUGUI>(small, "_text").text);
                Assert.False(Fields.Get<Image>(small, "_icon").enabled);
                World.Frames(15);
                Assert.Equal(1f, group.alpha);
                Assert.True(small.ShowsAny);

                World.Frames(75);
                Assert.Equal(0f, group.alpha);
                Assert.False(small.ShowsAny);
            }
        }

        [Fact]
        public void LevelUpAndABrokenWeapon_PostTheirNoticesOnTheBigAndTheSmallView()
        {
            using (new World())
            {
                var hud = ShowHud();
                World.Frames(1);

                Module<ExperienceModule>().AddExp(100000);
                Assert.Equal("New level!", Fields.Get<TextMeshProUGUI>(Notification(hud, NotifType.Big), "_text").text);

                var durability = Equip("weapon_spear_wood", EquipType.weapon);
                Module<EquipmentModule>().ProceedInteract(durability);
                var small = Notification(hud, NotifType.Small);
                var name = GameLocalization.Localize(Definitions.Get<GameItem>("weapon_spear_wood").GetNameKey());
                Assert.Equal(name + " is broken ", Fields.Get<TextMeshProUGUI>(small, "_text").text);
                Assert.True(Fields.Get<Image>(small, "_icon").enabled);
            }
        }

        // J181: health, thirst and hunger on the HUD.
        [Fact]
        public void HealthIndicator_FillsToTheHealth_AndFloatsTheDamage()
        {
            using (new World())
            {
                var counter = new GameObject("counter", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(CanvasGroup));
                counter.SetActive(false);
                Fields.Set(counter.AddComponent<FadeOutText>(), "_text", counter.GetComponent<TextMeshProUGUI>());
                var health = new GameObject("health", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                var indicator = Fields.Add<HealthIndicator>("indicator",
                    "_healthImage", health,
                    "_damageImage", new GameObject("damage", typeof(Image)).GetComponent<Image>(),
                    "_healImage", new GameObject("heal", typeof(Image)).GetComponent<Image>(),
                    "_healthLabel", new GameObject("label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(),
                    "_healthCounterObj", counter);
                World.Frames(1);
                Assert.Equal(1f, health.fillAmount);

                Module<PlayerStatsModule>().ProceedDamage(30);
                World.Frames(60);

                Assert.Equal("70", Fields.Get<TextMeshProUGUI>(indicator, "_healthLabel").text);
                Assert.Equal(0.7f, Fields.Get<Image>(indicator, "_healImage").fillAmount, 3);
                Assert.Equal(0.7f, health.fillAmount, 2);
                Assert.Equal(0.7f, Fields.Get<Image>(indicator, "_damageImage").fillAmount, 2);
                var floating = health.GetComponentsInChildren<TextMeshProUGUI>(true).Single();
                Assert.EndsWith("-30", floating.text);
            }
        }

        [Fact]
        public void ThirstAndHunger_ShowTheNumbers_RedWhenTheyDrop_AndTheWarningsAtTwentyAndBlinkAtZero()
        {
            using (new World())
            {
                var thirst = new GameObject("thirst", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                var hunger = new GameObject("hunger", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                Fields.Add<ThirstAndHungerView>("view", "_thirst", thirst, "_hunger", hunger);
                var dehydrated = new GameObject("dehydrated", typeof(Image)).GetComponent<Image>();
                var starved = new GameObject("starved", typeof(Image)).GetComponent<Image>();
                Fields.Add<DehydratedAndHungerChecker>("checker", "_dehydrated", dehydrated, "_starved", starved);
                World.Frames(1);
                Assert.Equal("100", thirst.text);
                Assert.False(dehydrated.gameObject.activeSelf);

                Module<PlayerStatsModule>().AddThirst(-85);
                Module<PlayerStatsModule>().AddHunger(-100);
                World.Frames(1);

                Assert.Equal("15", thirst.text);
                Assert.Equal(RaftColors.Red, thirst.color);
                Assert.Equal("0", hunger.text);
                Assert.True(dehydrated.gameObject.activeSelf);
                Assert.Equal(1f, dehydrated.color.a);
                Assert.True(starved.gameObject.activeSelf);
                Assert.True(starved.color.a < 1f);
            }
        }

        // J182: the weapon with its durability ring, and worn-out gear coloured.
        [Fact]
        public void MainWeaponView_ShowsTheDurabilityRingOfAWeapon_AndNoRingForBareHands()
        {
            using (new World())
            {
                var ring = new GameObject("ring", typeof(Image)).GetComponent<Image>();
                var icon = new GameObject("icon", typeof(Image)).GetComponent<Image>();
                Fields.Add<MainWeaponView>("weapon", "_imageCircle", ring, "_weaponImage", icon);
                World.Frames(1);
                Assert.False(ring.enabled);

                var durability = Equip("weapon_spear_wood", EquipType.weapon);
                Module<EquipmentModule>().ProceedInteract(durability / 4);
                World.Frames(1);
                Assert.True(ring.enabled);
                Assert.Equal(0.75f, ring.fillAmount, 2);
                Assert.NotNull(icon.sprite);
            }
        }

        [Theory]
        [InlineData(50, 0)]
        [InlineData(20, 1)]
        [InlineData(10, 2)]
        public void BodyStatusShower_ColoursWornGear_AndShowsOnlyWhenSomethingIsWorn(int helmDurability, int colour)
        {
            using (new World())
            {
                var colours = new[] { Color.white, new Color(255 / 256f, 169 / 256f, 24 / 256f), new Color(225 / 256f, 50 / 256f, 26 / 256f) };
                var images = Enumerable.Range(0, 5).Select(i => new GameObject("part" + i, typeof(Image)).GetComponent<Image>()).ToArray();
                var container = new GameObject("container");
                Fields.Add<BodyStatusShower>("status", "_imagesContainer", container,
                    "_head", images[0], "_boots", images[1], "_pants", images[2], "_body", images[3], "_weapon", images[4]);
                Equip("armor_helm_leather", EquipType.helm);
                var helm = Module<EquipmentModule>().GetInfo().GetEquip(EquipType.helm);
                ((SharedLogic.ConcreteSharedLogic.Items.IGameItemStackInternal)helm).Durability = helmDurability;
                World.Frames(1);

                Assert.Equal(colours[colour], images[0].color);
                Assert.Equal(Color.white, images[4].color);
                Assert.Equal(colour != 0, container.activeSelf);
            }
        }
    }
}
