/*
 * Checks the aggressive island wolf and the tutorial pirate: when and where the spawner places a
 * wolf, how both take damage, and what their deaths leave behind. Each test builds a fresh World
 * in a using block and loads a scene through Load. It wraps the checks in an ErrorLog that must
 * stay empty. Time moves either by Engine.RunFrame with a number of seconds, which drives timers,
 * or by World.Frames, which lets frame-based work run.
 */
using ConcreteSharedLogic.Modules;
using Core.Character.AI;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Mobs
{
    public class AggroMobTests
    {
        private static void Load(string scene)
        {
            // SceneManager.LoadScene only switches the scene on the next frame, so the frame after
            // it is needed before the scene's objects can be found.
            SceneManager.LoadScene(scene);
            World.Frames(1);
            GameRig.Hud();
        }

        [Fact]
        public void TheManager_WaitsTheSpawnTime_ThenSpawnsAnAggressiveWolfAtThePointFarthestFromThePlayer()
        {
            using (new World())
            {
                Load("ForestIsland");
                // Puts the Player-tagged object at the origin, so the two spawn points below lie
                // 10 and 40 units from it.
                MobRig.Target(Vector3.zero);
                var near = new GameObject("near") { tag = "AggroMobPoint" };
                near.transform.position = new Vector3(10f, 0f, 0f);
                var far = new GameObject("far") { tag = "AggroMobPoint" };
                far.transform.position = new Vector3(0f, 0f, -40f);
                AggroMobManager.Instance.Setup();
                World.Frames(1);

                using (var errors = new ErrorLog())
                {
                    // After 58 one-second frames there is no wolf; one more 3-second frame and two
                    // plain frames later there is, so the spawn timer fires after 58 and by 61
                    // seconds.
                    for (var second = 0; second < 58; second++)
                    {
                        Engine.RunFrame(1f);
                    }

                    Assert.Null(Object.FindObjectOfType<AggroIslandMob>());
                    Engine.RunFrame(3f);
                    World.Frames(2);
                    Assert.Empty(errors.Errors);
                }

                var wolf = Object.FindObjectOfType<AggroIslandMob>();
                // The point 40 units away wins over the one 10 units away.
                Assert.Equal(far.transform.position, wolf.transform.position);
                Assert.Equal(90f, wolf.Health);
                Assert.True(wolf.GetComponent<HumanoidInput>().GetIsAgressive());
            }
        }

        [Fact]
        public void AnAggressiveWolf_IgnoresMobs_TakesHitsThroughItsArmour_AndDies()
        {
            using (new World())
            {
                Load("ForestIsland");
                World.Frames(1);
                using (var errors = new ErrorLog())
                {
                    var ai = MobRig.Wolf(Vector3.zero);
                    ai.SetAgression(true);
                    var go = ai.gameObject;
                    var wolf = go.GetComponent<AggroIslandMob>();
                    var hunter = MobRig.Target(Vector3.one);

                    // The manager's wolf starts with 90 health. The hunter's first hit leaves 60,
                    // and 30 at armour 0.5 removes 15, leaving the 45 asserted, so the hit from
                    // the Enemy-tagged object must change nothing.
                    wolf.Damage(30f, new GameObject("boar") { tag = "Enemy" });
                    wolf.Damage(30f, hunter);
                    wolf.Armor = 0.5f;
                    wolf.Damage(30f, hunter);
                    Assert.Equal(45f, wolf.Health);
                    Assert.Equal(12f, wolf.DamageOfMob);
                    Assert.False(wolf.CanBeCritical());

                    // This is far more than the remaining 45: the death counts one wolf kill and
                    // grants 40 XP.
                    wolf.Damage(100f, hunter);
                    Assert.True(wolf.IsDead);
                    Assert.False(wolf.CanBeDamaged());
                    Assert.Equal(1, GameRig.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "mob_wolf"));
                    Assert.Equal(40f, GameRig.Get<ExperienceModule>().GetXP());
                    World.Frames(1);
                    Assert.Equal(true, GameRig.Param(go.GetComponent<Animator>(), "Death"));
                    Assert.False(go.GetComponent<HumanoidInput>().enabled);
                    Assert.False(go.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
                    // The death effects show after one frame. The body is gone after the
                    // 3.5-second frame, and the == null check relies on Unity's equality for
                    // destroyed objects.
                    Engine.RunFrame(3.5f);
                    World.Frames(1);
                    Assert.True(go == null);
                    Assert.Empty(errors.Errors);
                }
            }
        }

        [Fact]
        public void TheTutorialPirate_LosesHealthPerHit_AndGivesFiftyXpOnce_AndStops()
        {
            using (new World())
            {
                Load(SceneNames.HomeScene);
                World.Frames(1);
                using (var errors = new ErrorLog())
                {
                    var go = MobRig.Spawn("Pirate_Tutor", Vector3.zero);
                    var dummy = go.GetComponent<TutorIslandMob>();
                    var player = new GameObject("player");

                    // 100 minus 60 leaves 40. Health is not clamped, so three hits reach -20, and
                    // the XP stays at 50 although the third hit lands on a dead pirate.
                    dummy.Damage(60f, player);
                    Assert.Equal(40f, dummy.Health);
                    dummy.Damage(60f, player);
                    dummy.Damage(60f, player);

                    Assert.Equal(-20f, dummy.Health);
                    Assert.Equal(50f, GameRig.Get<ExperienceModule>().GetXP());
                    Assert.False(go.GetComponent<HumanoidTutorInput>().enabled);
                    Engine.RunFrame(3.5f);
                    World.Frames(1);
                    Assert.True(go == null);
                    Assert.Empty(errors.Errors);
                }
            }
        }
    }
}
