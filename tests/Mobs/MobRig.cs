using System.Reflection;
using ConcreteSharedLogic.src.Items;
using Core.Character.AI;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.AI;

namespace Tests.Mobs
{
    /// <summary>The mobs of an island scene, spawned from their prefabs, and what their AI decided.</summary>
    internal static class MobRig
    {
        /// <summary>Something tagged "Player" for the AI to find.</summary>
        public static GameObject Target(Vector3 position)
        {
            var player = new GameObject("Player") { tag = "Player" };
            player.transform.position = position;
            return player;
        }

        /// <summary>The mob's prefab from Resources/Mobs, spawned as the island's spawners do.</summary>
        public static GameObject Spawn(string id, Vector3 position)
        {
            // Resources.Load returns null for a missing prefab, and Instantiate then throws.
            return Object.Instantiate(Resources.Load<GameObject>("Mobs/" + id), position, Quaternion.identity);
        }

        /// <summary>A wolf as AggroMobManager spawns it, given its definition.</summary>
        public static HumanoidInput Wolf(Vector3 position)
        {
            var wolf = Spawn("mob_wolf", position);
            // The cast throws if the definition of "mob_wolf" is not a MobsDef.
            wolf.GetComponent<AggroIslandMob>().SetMob((MobsDef)Definitions.GetIIslandSpawnable("mob_wolf"));
            return wolf.GetComponent<HumanoidInput>();
        }

        /// <summary>
        /// Reads the private field "FSM". The cast needs the machine's entity type to be TOwner.
        /// Before any state is entered the current state is null, and this throws.
        /// </summary>
        public static TState State<TOwner, TState>(TOwner owner)
        {
            var fsm = (global::FSM.FiniteStateMachine<TOwner, TState>)Fields.Get<object>(owner, "FSM");
            return fsm.GetCurrentState().StateID;
        }

        /// <summary>Where the agent was sent, or null.</summary>
        public static Vector3? Destination(NavMeshAgent agent)
        {
            // Reads NavMeshAgent's non-public Destination property. Null means no destination was
            // set.
            return (Vector3?)typeof(NavMeshAgent).GetProperty("Destination", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(agent);
        }
    }
}
