/*
 * Checks the HUD's combat feedback: the enemy damage panel, the aiming indicators tied to
 * PlayerTargetFinder, and GameStats driving the red impact overlay. Private serialized fields are
 * read through Fields.Get. Each check waits a set number of frames to catch a fade or ease
 * partway, then again once it has ended.
 */
using System.Collections.Generic;
using Core.Character.InputSpace;
using Core.Stats;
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
        [Fact]
        public void DamageShower_ShowsTheEnemyAndEasesItsHealthBar_WithAFadingDamageNumber_ThenHides()
        {
            using (new World())
            {
                var shower = GameRig.Hud().GetComponentInChildren<DamageShower>();
                // The panel stays hidden until the first notification.
                var container = Fields.Get<GameObject>(shower, "_container");
                var health = Fields.Get<Image>(shower, "_enemyHealth");
                Assert.False(container.activeSelf);

                // Notifies with 0.5 and 45 for an aggressive enemy. One frame later the bar should
                // still be easing, between 0.5 and just under full.
                DamageShower.Notify("Wolf", 0.5f, 45f, EnemyType.Aggressive);
                World.Frames(1);

                Assert.True(container.activeSelf);
                Assert.Equal("Wolf", Fields.Get<TextMeshProUGUI>(shower, "_enemyName").text);
                Assert.InRange(health.fillAmount, 0.5f, 0.99f);
                // An aggressive enemy's bar is coloured red.
                Assert.Equal(global::SimpleUI.Inventory.RaftColors.Red, health.color);
                var minus = health.GetComponentInChildren<FadeOutText>();
                // The damage number prints as -45 inside a TextMeshPro colour tag.
                Assert.Equal("<color=#FEAE4E>-45", minus.GetComponent<TextMeshProUGUI>().text);
                World.Frames(3);
                // Three frames in, the number's CanvasGroup is partly faded.
                Assert.InRange(minus.GetComponent<CanvasGroup>().alpha, 0.5f, 0.99f);

                // After 100 more frames, both the panel and the number are hidden.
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
                var indicators = GameRig.Hud().GetComponentInChildren<AimingIndicators>();
                // Local helper that reads one of the indicator's private icon fields by name.
                GameObject Icon(string name) => Fields.Get<GameObject>(indicators, name);
                var finder = player.GetComponent<PlayerTargetFinder>();

                // The first tap activates the finder. With no enemy in the scene, there is no
                // target and the no-target icon shows.
                Controls.Hud.Tap("Aiming");
                Assert.True(finder.IsActive());
                Assert.Null(finder.GetTargetTrans());
                Assert.True(Icon("_greenAimIcon").activeSelf);
                Assert.True(Icon("_noTarget").activeSelf);
                Assert.False(Icon("_noActive").activeSelf);

                // A second tap turns the lock off and switches back to the inactive icon.
                Controls.Hud.Tap("Aiming");
                Assert.False(finder.IsActive());
                Assert.True(Icon("_noActive").activeSelf);
                Assert.False(Icon("_greenAimIcon").activeSelf);
            }
        }

        [Fact]
        public void GameStats_KeepTheirDefaults_ReportChanges_AndAHealthDropFlashesRed()
        {
            using (new World())
            {
                var indicator = GameRig.Hud().GetComponentInChildren<ImpactIndicator>();
                var stats = indicator.GetComponent<GameStats>();
                var blood = indicator.GetComponent<Image>();
                var changed = new List<string>();
                // Records the name of each property reported as changed.
                stats.OnValueChanged.AddListener(changed.Add);
                World.Frames(2);
                // Health defaults to 100, and the overlay starts transparent.
                Assert.Equal(100f, stats.GetProperty<float>("STAT_Health"));
                Assert.Equal(0f, blood.color.a);

                // Dropping health to 80 should report STAT_Health once and turn the overlay fully
                // red. Thirty frames later its alpha should be below 0.05.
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
