/*
 * Checks the humanoid mob AIs that chase and hit the player, the wolf's HumanoidInput and the
 * tutorial pirate's HumanoidTutorInput, plus the trader's reactions. Each test places a player,
 * spawns the mob and runs frames. It then reads the AI's current state, its agent's destination,
 * speed and stopping, and the private _isAttack flag of its CharacterAttacker. Damage is measured
 * on PlayerStatsModule's health across one attack cycle.
 */
using ConcreteSharedLogic.Modules;
using Core.Character;
using Core.Character.AI;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests.Mobs
{
    public class HumanoidAiTests
    {
        private static HumanoidInput.States State(HumanoidInput ai)
        {
            return MobRig.State<HumanoidInput, HumanoidInput.States>(ai);
        }

        private static bool Attacking(GameObject mob)
        {
            // _isAttack is private, so it is read through Fields.Get and unboxed.
            return (bool)Fields.Get<object>(mob.GetComponent<CharacterAttacker>(), "_isAttack");
        }

        /// <summary>The attack clip loops while the mob attacks: one blow of its clip's event each 0.8 s.</summary>
        private static void AssertEachBlowHurts(float damage)
        {
            var health = GameRig.Get<PlayerStatsModule>().GetHealth();
            World.Frames(24);
            // Exact equality means exactly one blow lands in the 24 frames.
            Assert.Equal(health - damage, GameRig.Get<PlayerStatsModule>().GetHealth());
        }

        [Fact]
        public void AMob_ThatSeesThePlayer_RunsUpToThemAndAttacksInReach_AndItsBlowHurts()
        {
            using (new World())
            {
                var player = GameRig.AtHome(new Vector3(0f, 0f, 70f));
                var ai = MobRig.Wolf(new Vector3(0f, 0f, 40f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);
                // With 30 units between the wolf and the player, the wolf stays Idle.
                Assert.Equal(HumanoidInput.States.Idle, State(ai));

                player.transform.position = new Vector3(0f, 0f, 48f);
                // At 8 units the wolf switches to Attack and heads for the player's spot, but it
                // only begins its blows once in reach.
                World.Frames(2);
                Assert.Equal(HumanoidInput.States.Attack, State(ai));
                Assert.True(ai.GetIsAgressive());
                Assert.Equal(new Vector3(0f, 0f, 48f), MobRig.Destination(agent));
                Assert.False(agent.isStopped);
                Assert.False(Attacking(ai.gameObject));

                // 165 frames is 5.5 seconds at 30 frames a second. By then the wolf has stopped
                // 1.5 to 2 units away and hits for 12, its DamageOfMob.
                World.Frames(165);
                Assert.InRange(Vector3.Distance(ai.transform.position, player.transform.position), 1.5f, 2f);
                Assert.True(agent.isStopped);
                Assert.True(Attacking(ai.gameObject));
                AssertEachBlowHurts(12f);
            }
        }

        [Fact]
        public void AnIdleMob_SetsOffWalkingAfterTwentySeconds()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                Controls.Hud.Home();
                MobRig.Target(new Vector3(0f, 0f, 20f));
                var ai = MobRig.Wolf(new Vector3(0f, 0f, 60f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);

                // One 21-second frame passes the 20-second idle timeout.
                Engine.RunFrame(21f);

                Assert.Equal(HumanoidInput.States.Walk, State(ai));
                Assert.InRange(Vector3.Distance(MobRig.Destination(agent).Value, ai.transform.position), 0f, 25f);
                Assert.False(agent.isStopped);
            }
        }

        [Fact]
        public void TheTutorialPirate_RunsUpToThePlayer_AttacksWithinAMetre_AndHitsForEight()
        {
            using (new World())
            {
                Controls.Hud.Home();
                var player = GameRig.Player(new Vector3(0f, 0f, 60f));
                var go = MobRig.Spawn("Pirate_Tutor", new Vector3(0f, 0f, 40f));
                var ai = go.GetComponent<HumanoidTutorInput>();
                var agent = go.GetComponent<NavMeshAgent>();
                // The player is 20 units away, and the pirate is sent to the player's position at
                // speed 2.5.
                World.Frames(40);
                Assert.Equal(HumanoidTutorInput.States.MoveToPlayer, MobRig.State<HumanoidTutorInput, HumanoidTutorInput.States>(ai));
                Assert.Equal(player.transform.position, MobRig.Destination(agent));
                Assert.Equal(2.5f, agent.speed);

                // 4 units is close enough for AttackPlayer; the pirate closes to within 0.4 to 1
                // unit before it attacks, for 8 per blow.
                player.transform.position = new Vector3(0f, 0f, 44f);
                World.Frames(2);
                Assert.Equal(HumanoidTutorInput.States.AttackPlayer, MobRig.State<HumanoidTutorInput, HumanoidTutorInput.States>(ai));
                Assert.False(Attacking(go));
                World.Frames(60);
                Assert.InRange(Vector3.Distance(go.transform.position, player.transform.position), 0.4f, 1f);
                Assert.True(Attacking(go));
                AssertEachBlowHurts(8f);
            }
        }

        [Fact]
        public void TheTrader_WavesWhenThePlayerComesNear_AndDancesWhenTheyLeave()
        {
            using (new World())
            {
                var player = MobRig.Target(new Vector3(0f, 0f, 30f));
                var trader = new GameObject("trader").AddComponent<TraderAI>();
                var animator = trader.gameObject.AddComponent<Animator>();
                World.Frames(1);

                World.Frames(1);
                // At 30 units, Wave reads null after two frames. At 5 units, Wave is true, HipHop
                // false and _lookAtWeight above zero. Moving back to 30 units sets HipHop.
                Assert.Null(GameRig.Param(animator, "Wave"));
                player.transform.position = new Vector3(0f, 0f, 5f);
                World.Frames(1);
                Assert.Equal(true, GameRig.Param(animator, "Wave"));
                Assert.Equal(false, GameRig.Param(animator, "HipHop"));
                Assert.True((float)Fields.Get<object>(trader, "_lookAtWeight") > 0f);

                player.transform.position = new Vector3(0f, 0f, 30f);
                World.Frames(1);
                Assert.Equal(true, GameRig.Param(animator, "HipHop"));
            }
        }
    }
}
