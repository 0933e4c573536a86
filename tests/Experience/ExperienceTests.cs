/*
 * Checks ExperienceModule levelling, the skill points and vital refill each level grants, the
 * level cap, and the SharedLogicXP component that mirrors the module on the player prefab, each
 * inside a fresh World.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Stats;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using UnityEngine;
using Xunit;

namespace Tests.Experience
{
    public class ExperienceTests
    {
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        [Fact]
        public void AddExp_LevelsUpOncePerLevel_WithASkillPointEach_AndRestoresTheVitals()
        {
            using (new World())
            {
                var experience = Logic.Get<ExperienceModule>();
                var points = Logic.Get<SkillpointsModule>();
                var stats = Logic.Get<PlayerStatsModule>();
                var levelUps = 0;
                var updates = 0;
                experience.OnLevelUp += () => levelUps++;
                experience.OnXPUpdate += () => updates++;
                stats.AddHunger(-40);

                // From level 1, 260 XP crosses the thresholds at 100 and 250, so level becomes 3:
                // OnLevelUp fires twice, OnXPUpdate once for the single call, two skill points are
                // granted and hunger goes from 60 back to 100.
                experience.AddExp(260);

                Assert.Equal(3, experience.GetLvl());
                Assert.Equal(260f, experience.GetXP());
                Assert.Equal(450, experience.ExpToNextLvl());
                Assert.Equal(new[] { 2, 1 }, new[] { levelUps, updates });
                Assert.Equal(2u, points.GetPoints());
                Assert.Equal(100f, stats.GetHunger());
            }
        }

        [Fact]
        public void AtTheTopLevel_AddExpStops_ButXpFromTheWorldStillCounts()
        {
            using (new World())
            {
                var experience = Logic.Get<ExperienceModule>();
                // 5000 XP reaches level 10, the top, where ExpToNextLvl reports -1.
                experience.AddExp(5000);
                Assert.Equal(10, experience.GetLvl());
                Assert.True(experience.IsMaxLvl());
                Assert.Equal(-1, experience.ExpToNextLvl());

                // At the top AddExp adds nothing, while AddXPByReason still adds its 10.
                experience.AddExp(10);
                Assert.Equal(5000f, experience.GetXP());
                experience.AddXPByReason(10);
                Assert.Equal(5010f, experience.GetXP());
                // Level 10 needs 3200 XP, and asking for level 11 throws
                // ArgumentOutOfRangeException.
                Assert.Equal(3200, experience.XpForLevel(10));
                Assert.Throws<ArgumentOutOfRangeException>(() => experience.XpForLevel(11));
            }
        }

        [Fact]
        public void SkillPoints_AreSpentOnlyIfThereAreEnough_AndStopAt999999()
        {
            using (new World())
            {
                var points = Logic.Get<SkillpointsModule>();
                var updates = 0;
                points.OnPointsUpdate += () => updates++;

                // Consuming with zero points throws and raises no update; the three counted
                // updates are the two adds and the one successful consume.
                Assert.Throws<ArgumentException>(() => points.Consume(1));
                points.AddPoints(3);
                points.Consume(2);
                Assert.Equal(1u, points.GetPoints());

                // 1 plus 2,000,000 is clamped to 999,999.
                points.AddPoints(2_000_000);
                Assert.Equal(999_999u, points.GetPoints());
                Assert.Equal(3, updates);
            }
        }

        [Fact]
        public void ThePlayersSharedLogicXP_FollowsTheLevelAndTheProgressInIt_FullAtTheTop()
        {
            using (new World())
            {
                var player = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Player/Character"));
                player.SetActive(true);
                var xp = player.GetComponent<SharedLogicXP>();
                var levelUps = 0;
                xp.OnLevelUp.AddListener(() => levelUps++);
                Assert.Equal(1, xp.GetLevel());
                Assert.Equal(0f, xp.GetInhXP());

                Logic.Get<ExperienceModule>().AddExp(150);

                // 150 XP is level 2 with 50 past its 100 threshold; GetInhXP gives the share of
                // the level done, 50 of the 150 up to the threshold at 250, about 0.3333.
                Assert.Equal(2, xp.GetLevel());
                Assert.Equal(50f, xp.GetXP());
                Assert.Equal(1f / 3f, xp.GetInhXP(), 4);
                Assert.Equal(1, levelUps);

                Logic.Get<ExperienceModule>().AddExp(5000);
                Assert.Equal(10, xp.GetLevel());
                // At the top the share is held at 1.
                Assert.Equal(1f, xp.GetInhXP());
            }
        }
    }
}
