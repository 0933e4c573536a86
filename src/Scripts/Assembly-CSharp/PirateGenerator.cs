/*
 * Adds components to this GameObject to build an AI-driven mob, and can be run from the
 * component's context menu in the editor. A character controller and a NavMesh agent are set up
 * with fixed values. After them come the movement, stats, attack, input, weapon, death,
 * move-style, island and impact-effect components.
 */
using Core.Character;
using Core.Character.AI;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Weapons;
using Effects;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PirateGenerator : MonoBehaviour
{
    [ContextMenu("Generate")]
    public void Generate()
    {
        var charCont = gameObject.AddComponent<CharacterController>();
        // The controller is set up while disabled and enabled again only after all values are set.
        charCont.enabled = false;
        charCont.slopeLimit = 45;
        charCont.stepOffset = 0.3f;
        charCont.skinWidth = 0.08f;
        charCont.minMoveDistance = 0.001f;
        // With height 2 and center y 1.08, the capsule spans from 0.08 to 2.08 above the pivot.
        charCont.center = new Vector3(0, 1.08f, 0);
        charCont.radius = 0.6f;
        charCont.height = 2f;
        charCont.enabled = true;

        var agent = gameObject.AddComponent<NavMeshAgent>();
        agent.enabled = false;
        // A negative base offset draws the agent's drawn position 0.125 units below the NavMesh
        // surface.
        agent.baseOffset = -0.125f;
        agent.speed = 2f;
        agent.angularSpeed = 25f;
        agent.acceleration = 8f;
        agent.stoppingDistance = 0.05f;
        agent.autoBraking = true;
        agent.radius = 0.5f;
        agent.height = 2f;
        agent.avoidancePriority = 50;
        agent.enabled = true;

        // Each AddComponent adds a new instance, so running Generate again on the same object
        // stacks another copy of these components.
        var mover = gameObject.AddComponent<CharacterMover>();
        var stats = gameObject.AddComponent<Core.Stats.MobStats>();
        var attacker = gameObject.AddComponent<CharacterAttacker>();

        var humanoidInput = gameObject.AddComponent<HumanoidInput>();
        var weaponChanger = gameObject.AddComponent<WeaponChanger>();
        var dieController = gameObject.AddComponent<DieController>();
        var enemyWeapon = gameObject.AddComponent<EnemyWeapon>();
        var moveStyleManager = gameObject.AddComponent<MoveStyleManager>();

        var islandMob = gameObject.AddComponent<IslandMob>();
        var impactEffect = gameObject.AddComponent<ImpactEffect>();
    }
}
