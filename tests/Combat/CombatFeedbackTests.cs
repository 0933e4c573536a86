using System.Collections.Generic;
using Core.Character.InputSpace;
using Core.Stats;
using CustomInput;
using SimpleUI;
using TMPro;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Combat
{
    public class CombatFeedbackTests
    {
        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        [Fact]
        public void DamageShower_ShowsTheEnemyAndEasesItsHealthBar_WithAFadingDamageNumber_ThenHides()
        {
            using (new World())
            {
                var go = new GameObject("DamageShower");
                go.SetActive(false);
                var shower = go.AddComponent<DamageShower>();
                var container = new GameObject("Container");
                container.transform.SetParent(go.transform);
                var health = Child<Image>(container, "Health");
                var template = Child<Image>(container, "Minus").gameObject;
                template.AddComponent<CanvasGroup>();
                var number = template.AddComponent<FadeOutText>();
                Fields.Set(number, "_text", template.AddComponent<TextMeshProUGUI>());
                Fields.Set(number, "_speed", 1f);
                Fields.Set(shower, "_container", container);
                Fields.Set(shower, "_enemyName", Child<TextMeshProUGUI>(container, "Name"));
                Fields.Set(shower, "_enemyHealth", health);
                Fields.Set(shower, "_backgroundEnemyHealth", Child<Image>(container, "Background"));
                Fields.Set(shower, "_fadeOutObject", template);
                go.SetActive(true);
                Assert.False(container.activeSelf);

                DamageShower.Notify("Wolf", 0.5f, 45f, EnemyType.Aggressive);
                World.Frames(1);

                Assert.True(container.activeSelf);
                Assert.Equal("Wolf", ((TextMeshProUGUI)Fields.Get<object>(shower, "_enemyName")).text);
                Assert.InRange(health.fillAmount, 0.5f, 0.99f);
                Assert.Equal(global::SimpleUI.Inventory.RaftColors.Red, health.color);
                var minus = health.GetComponentInChildren<FadeOutText>();
                Assert.Equal("<color=#FEAE4E>-45", ((TextMeshProUGUI)Fields.Get<object>(minus, "_text")).text);
                World.Frames(3);
                Assert.InRange(minus.GetComponent<CanvasGroup>().alpha, 0.5f, 0.99f);

                World.Frames(100);
                Assert.False(container.activeSelf);
                Assert.False(minus.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheAimingButton_TogglesTheTargetLock_AndTheIndicatorsShowThereIsNoTarget()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                var hud = new GameObject("Aim");
                hud.SetActive(false);
                var indicators = hud.AddComponent<AimingIndicators>();
                var icons = new Dictionary<string, GameObject>();
                foreach (var name in new[] { "_noActive", "_noTarget", "_getTarget", "_greenAimIcon" })
                {
                    icons[name] = new GameObject(name);
                    Fields.Set(indicators, name, icons[name]);
                }

                hud.SetActive(true);
                var finder = player.GetComponent<PlayerTargetFinder>();
                var aiming = CustomButton.AllButtons1["Aiming"];

                aiming.Press();
                World.Frames(2);
                Assert.True(finder.IsActive());
                Assert.Null(finder.GetTargetTrans());
                Assert.True(icons["_greenAimIcon"].activeSelf);
                Assert.True(icons["_noTarget"].activeSelf);
                Assert.False(icons["_noActive"].activeSelf);

                aiming.Release();
                aiming.Press();
                World.Frames(1);
                Assert.False(finder.IsActive());
                Assert.True(icons["_noActive"].activeSelf);
                Assert.False(icons["_greenAimIcon"].activeSelf);
            }
        }

        [Fact]
        public void GameStats_KeepTheirDefaults_ReportChanges_AndAHealthDropFlashesRed()
        {
            using (new World())
            {
                var go = new GameObject("Raft");
                go.SetActive(false);
                var stats = go.AddComponent<GameStats>();
                Fields.Set(stats, "_defaultStats", new List<GameStats.StatsContainer>
                {
                    new GameStats.StatsContainer { ID = "STAT_Health", Value = "100" }
                });
                stats.OnValueChanged = new ValueChangedEvent();
                var blood = new GameObject("Blood").AddComponent<Image>();
                blood.color = Color.clear;
                var indicator = go.AddComponent<ImpactIndicator>();
                Fields.Set(indicator, "_bloodImage", blood);
                Fields.Set(indicator, "_stats", stats);
                go.SetActive(true);
                var changed = new List<string>();
                stats.OnValueChanged.AddListener(changed.Add);
                World.Frames(2);
                Assert.Equal(100f, stats.GetProperty<float>("STAT_Health"));
                Assert.Equal(0f, blood.color.a);

                stats.SetProperty("STAT_Health", 80f);
                World.Frames(1);
                Assert.Equal(new[] { "STAT_Health" }, changed);
                Assert.Equal(Color.red, blood.color);
                World.Frames(30);
                Assert.True(blood.color.a < 0.05f);

                stats.RemoveProperty("STAT_Health");
                Assert.False(stats.ContainsProperty("STAT_Health"));
            }
        }
    }
}
