using System.Reflection;
using Core.Audio;
using Core.Character;
using Core.Character.AI;
using MiniMap;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.AI;

namespace Tests.Mobs
{
    /// <summary>The mobs of an island scene, built as their prefabs would be, and what their AI decided.</summary>
    internal static class MobRig
    {
        /// <summary>Something tagged "Player" for the AI to find.</summary>
        public static GameObject Target(Vector3 position)
        {
            var player = new GameObject("Player") { tag = "Player" };
            player.transform.position = position;
            return player;
        }

        /// <summary>An animal: agent, animator, the passive AI and what its die controller turns off.</summary>
        public static GameObject Animal(string name, Vector3 position, params string[] animatorParameters)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            Fields.Set(go.AddComponent<Animator>(), "_parameterNames", animatorParameters);
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<SafetyInput>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<MiniMapReceiver>();
            go.AddComponent<IslandObjectSoundController>();
            go.AddComponent<BoarDieContorller>();
            return go;
        }

        /// <summary>A humanoid: agent, animator, mover, attacker and move style, as HumanoidInput requires, and its die controller.</summary>
        public static GameObject Humanoid(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            Fields.Set(go.AddComponent<Animator>(), "_parameterNames", new[] { "MoveSpeed", "AttackSpeed" });
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<CharacterMover>();
            Fields.Set(go.AddComponent<CharacterAttacker>(), "_animatorParams", new Attacking());
            go.AddComponent<MoveStyleManager>();
            go.AddComponent<DieController>();
            return go;
        }

        public static TState State<TOwner, TState>(TOwner owner)
        {
            var fsm = (global::FSM.FiniteStateMachine<TOwner, TState>)Fields.Get<object>(owner, "FSM");
            return fsm.GetCurrentState().StateID;
        }

        /// <summary>Where the agent was sent, or null.</summary>
        public static Vector3? Destination(NavMeshAgent agent)
        {
            return (Vector3?)typeof(NavMeshAgent).GetProperty("Destination", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(agent);
        }
    }
}
