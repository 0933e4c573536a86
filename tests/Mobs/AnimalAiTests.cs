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
        private static SafetyInput Animal(Vector3 position, int layer = 0)
        {
            var go = MobRig.Animal("boar", position, "MoveSpeed");
            go.layer = layer;
            var ai = go.GetComponent<SafetyInput>();
            Fields.Set(Fields.Get<object>(ai, "_deadState"), "_collider", go.GetComponent<BoxCollider>());
            go.SetActive(true);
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
                MobRig.Target(new Vector3(0f, 100f, -30f));
                var ai = Animal(new Vector3(0f, 100f, 0f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);
                Assert.Equal(SafetyInput.States.Wait, State(ai));
                Assert.Equal(0.6f, agent.speed);

                var start = ai.transform.position;
                ai.Listen();
                World.Frames(1);

                Assert.Equal(SafetyInput.States.Flee, State(ai));
                Assert.True(ai.GetFleed());
                Assert.Equal(1.2f, agent.speed);
                Assert.Equal(1.2f, (float)GameRig.Param(ai.GetComponent<Animator>(), "MoveSpeed"));
                Assert.InRange(Vector3.Distance(MobRig.Destination(agent).Value, ai.transform.position), 0f, 50f);
                Assert.False(agent.isStopped);
                World.Frames(30);
                Assert.Equal(1.24f, Vector3.Distance(start, ai.transform.position), 0.05f);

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
                var player = MobRig.Target(new Vector3(0f, 100f, -30f));
                var ai = Animal(new Vector3(0f, 100f, 0f));
                var agent = ai.GetComponent<NavMeshAgent>();
                World.Frames(2);

                Engine.RunFrame(21f);
                Assert.Equal(SafetyInput.States.Walk, State(ai));
                Assert.InRange(Vector3.Distance(MobRig.Destination(agent).Value, ai.transform.position), 0f, 5f);
                Assert.False(agent.isStopped);

                player.transform.position = ai.transform.position + new Vector3(0f, 0f, -2f);
                World.Frames(1);
                Assert.Equal(SafetyInput.States.Flee, State(ai));
            }
        }

        [Fact]
        public void Noise_IsHeardOnlyWithinItsRadius_OnTheListeningLayers_AndOnlyWhileMoving()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                MobRig.Target(new Vector3(0f, 100f, -300f));
                var near = Animal(new Vector3(0f, 100f, 10f));
                var far = Animal(new Vector3(0f, 100f, 20f));
                var deaf = Animal(new Vector3(0f, 100f, 10f), 3);
                var pirate = MobRig.Humanoid("pirate", new Vector3(10f, 100f, 0f));
                var humanoid = pirate.AddComponent<HumanoidInput>();
                pirate.SetActive(true);
                var walker = new GameObject("walker");
                walker.SetActive(false);
                walker.transform.position = new Vector3(0f, 100f, 0f);
                walker.AddComponent<Animator>();
                var style = walker.AddComponent<MoveStyleManager>();
                style.SetMoveStyle(MoveStyle.None);
                Fields.Set(walker.AddComponent<StepNoizer>(), "_layers", (LayerMask)1);
                var noizer = walker.AddComponent<Noizer>();
                Fields.Set(noizer, "_layers", (LayerMask)1);
                walker.SetActive(true);
                World.Frames(2);
                Assert.False(near.GetFleed());

                noizer.MakeNoize();
                Assert.False(near.GetFleed());
                style.SetMoveStyle(MoveStyle.Walk);
                World.Frames(1);

                Assert.True(near.GetFleed());
                Assert.True(humanoid.GetIsAgressive());
                Assert.False(far.GetFleed());
                Assert.False(deaf.GetFleed());
            }
        }
    }
}
