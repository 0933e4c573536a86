/*
 * Drives the fleeing animal AI, a boar's SafetyInput, through its states: waiting at walking
 * speed, strolling after a timeout, fleeing from a noise or a nearby player, and dying. State is
 * read from the AI's private state machine through MobRig.State. The last test places a Noizer
 * among animals at different distances and layers to check which of them hear the player's steps.
 */
using Core.Character;
using Core.Character.AI;
using Core.Noize;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests.Mobs
{
    public class AnimalAiTests
    {
        private static SafetyInput Animal(Vector3 position, string layer = "Enemy")
        {
            // The layer matters because a Noizer only reaches the layers in its mask. SetSpeeds
            // gives the two speeds the tests then expect on the agent: 0.6 while waiting and 1.2
            // while fleeing.
            var ai = MobRig.Spawn("mob_boar", position).GetComponent<SafetyInput>();
            ai.gameObject.layer = LayerMask.NameToLayer(layer);
            ai.SetSpeeds(0.6f, 1.2f);
            return ai;
        }

        private static SafetyInput.States State(SafetyInput ai)
        {
            return MobRig.State<SafetyInput, SafetyInput.States>(ai);
        }

        [Fact]
        public void AnAnimal_WaitsAtWalkingSpeed_RunsOffFromANoiseAtRunningSpeed_AndDies()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                Controls.Hud.Home();
                // The player is 30 units from the animal, too far to make it flee on sight.
                MobRig.Target(new Vector3(0f, 0f, 10f));
                var ai = Animal(new Vector3(0f, 0f, 40f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);
                Assert.Equal(SafetyInput.States.Wait, State(ai));
                Assert.Equal(0.6f, agent.speed);

                var start = ai.transform.position;
                // Hearing a noise switches the animal to Flee within a frame and raises both the
                // agent and the MoveSpeed animator parameter to the run speed.
                ai.Listen();
                World.Frames(1);

                Assert.Equal(SafetyInput.States.Flee, State(ai));
                Assert.True(ai.GetFleed());
                Assert.Equal(1.2f, agent.speed);
                Assert.Equal(1.2f, (float)GameRig.Param(ai.GetComponent<Animator>(), "MoveSpeed"));
                Assert.InRange(Vector3.Distance(MobRig.Destination(agent).Value, ai.transform.position), 0f, 50f);
                Assert.False(agent.isStopped);
                World.Frames(30);
                // At the 24 frames per 0.8 s used elsewhere, 30 frames make one second, so the
                // animal covers about 1.2 units at run speed. The 0.05 tolerance around 1.24
                // accepts 1.19 to 1.29.
                Assert.Equal(1.24f, Vector3.Distance(start, ai.transform.position), 0.05f);

                // Death turns off the collider and the agent and sets IsDeath at once, without
                // waiting a frame.
                ai.SetDeadState();
                Assert.False(ai.GetComponent<BoxCollider>().enabled);
                Assert.False(agent.enabled);
                Assert.Equal(true, GameRig.Param(ai.GetComponent<Animator>(), "IsDeath"));
            }
        }

        [Fact]
        public void AWaitingAnimal_StrollsAfterTwentySeconds_AndFleesWhenThePlayerComesClose()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                Controls.Hud.Home();
                var player = MobRig.Target(new Vector3(0f, 0f, 10f));
                var ai = Animal(new Vector3(0f, 0f, 40f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);

                // A point drawn under the water height (the ground here lies at it) is refused: the animal waits twenty seconds more.
                for (var wait = 0; wait < 5 && State(ai) != SafetyInput.States.Walk; wait++)
                {
                    Engine.RunFrame(21f);
                }

                Assert.Equal(SafetyInput.States.Walk, State(ai));
                Assert.InRange(Vector3.Distance(MobRig.Destination(agent).Value, ai.transform.position), 0f, 5f);
                Assert.False(agent.isStopped);

                // Two units from the animal is close enough to make it flee within one frame.
                player.transform.position = ai.transform.position + new Vector3(0f, 0f, -2f);
                World.Frames(1);
                Assert.Equal(SafetyInput.States.Flee, State(ai));
            }
        }

        [Fact]
        public void ThePlayersSteps_AreHeardOnlyWithinTheirRadius_OnTheListeningLayers_AndOnlyWhileMoving()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                var player = GameRig.Player(new Vector3(0f, 100f, 0f));
                var style = player.GetComponent<MoveStyleManager>();
                // With MoveStyle.None the player stands still, so the first MakeNoize must not
                // scare the near animal.
                style.SetMoveStyle(MoveStyle.None);
                var near = Animal(new Vector3(0f, 100f, 12f));
                var far = Animal(new Vector3(0f, 100f, 20f));
                var deaf = Animal(new Vector3(0f, 100f, 12f), "Default");
                var wolf = MobRig.Wolf(new Vector3(12f, 100f, 0f));
                // Only the Enemy layer listens, so the animal put on Default stays deaf at the
                // same 12 units as the near one.
                var noizer = Fields.Add<Noizer>("noizer", "_layers", (LayerMask)LayerMask.GetMask("Enemy"));
                noizer.transform.position = player.transform.position;
                World.Frames(2);

                noizer.MakeNoize();
                Assert.False(near.GetFleed());
                // Once the player walks, a frame is enough. At 12 units the near animal flees and
                // the wolf is aggressive, while the animal at 20 units and the one on Default do
                // not react.
                style.SetMoveStyle(MoveStyle.Walk);
                World.Frames(1);

                Assert.True(near.GetFleed());
                Assert.True(wolf.GetIsAgressive());
                Assert.False(far.GetFleed());
                Assert.False(deaf.GetFleed());
            }
        }
    }
}
