/*
 * Drives an NPC: Start waits until the tutorial is complete and a Player-tagged object exists,
 * then builds a state machine with idle, wait, attack and dead states and enters idle. Update
 * ticks that machine only while the player is within activation range or the NPC is aggressive,
 * and sets navigation and animation speed from the walk or run values. States reach the NPC's
 * components through the public getters. Being aggressive also disables critical hits and forces
 * run speed. Hearing a noise through Listen turns aggression on.
 */
using Core.Audio;
using Core.Environments;
using FSM;
using GALMEZA;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    /// <summary>
    /// Animator and MoveStyleManager are not required here, so Awake may store null for them.
    /// </summary>
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    [RequireComponent(typeof(NavMeshAgent))]
    public class HumanoidInput : Noize.AbstractNoizable
    {
        [SerializeField]
        private float _activateDistance = 50;
        [SerializeField]
        private float _runKoef = 1;
        [SerializeField]
        private float _walkKoef = 1;

        private Transform _selfTrans;
        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;
        private NavMeshAgent _navMeshAgent;
        private Animator _anim;
        private MoveStyleManager _moveStyleManager;

        [SerializeField]
        private IdleState _idleState = new IdleState();
        [SerializeField]
        private WaitState _waitState = new WaitState();
        [SerializeField]
        private AttackState _attackState = new AttackState();
        [SerializeField]
        private DeadState _deadState = new DeadState();

        private Transform _targetTrans;

        [SerializeField]
        private float _waterHeight;

        [SerializeField]
        private bool _isAgressive;

        /// <summary>
        /// Only SetSpeeds assigns these, so until it is called both are zero and Update sets the
        /// agent's speed to zero.
        /// </summary>
        private float _walkSpeed, _runSpeed;

        public enum States
        {
            Idle,
            Walk,
            Attack,
            Dead
        }

        private FSM.FiniteStateMachine<HumanoidInput, States> FSM;

        /// <summary>
        /// Damage defaults to 8 unless an IslandMob or AggroIslandMob component supplies it.
        /// AggroIslandMob is checked second, so its value wins when both are present. Nothing
        /// happens if the agent is disabled, no target is set, or the target has no IDamageable.
        /// </summary>
        private void MobAttackEvent()
        {
            if (!_navMeshAgent.enabled)
                return;
            var targetTrans = GetTargetTransform();
            if (targetTrans == null)
                return;
            var damageable = targetTrans.GetComponent<IDamageable>();
            if (damageable == null)
                return;
            var damage = 8f;
            var islandMob = GetSelfTransform().GetComponent<IslandMob>();
            if (islandMob != null)
            {
                damage = islandMob.DamageOfMob;
                UnityEngine.Debug.Log("Mob attack");
            }
            var aggroIslandMob = transform.GetComponent<AggroIslandMob>();
            if (aggroIslandMob != null)
            {
                damage = aggroIslandMob.DamageOfMob;
                UnityEngine.Debug.Log("AggroMob attack");
            }
            damageable.Damage(damage, gameObject);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Hit_Universal", transform);
            ImpactSound(transform, SoundType.Hited);
        }

        /// <summary>
        /// Looks up IImpactSound on this NPC's own object and plays nothing when that component is
        /// absent.
        /// </summary>
        private void ImpactSound(Transform hit, SoundType soundType)
        {
            var sounds = transform.GetComponent<Core.Audio.IImpactSound>();
            if (sounds != null)
                sounds.PlaySingle(soundType);
        }

        /// <summary>
        /// Critical hits are allowed only while the NPC is not aggressive.
        /// </summary>
        public bool GetCanCrititcal() => !_isAgressive;
        public void SetSpeeds(float walkSpeed, float runSpeed)
        {
            _walkSpeed = walkSpeed;
            _runSpeed = runSpeed;
        }
        private void Awake()
        {
            _selfTrans = transform;
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _anim = GetComponent<Animator>();
            _moveStyleManager = GetComponent<MoveStyleManager>();
        }

        private IEnumerator Start()
        {
            // Polls the tutorial module once per second rather than every frame.
            while (!SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.TutorialModule>().IsTutorialCompleted())
                yield return new WaitForSeconds(1f);

            Transform targetTrans = null;
            // Then polls every frame until an object tagged Player appears.
            while (targetTrans == null)
            {
                var player = GameObject.FindGameObjectWithTag("Player");
                targetTrans = player != null ? player.transform : null;
                yield return null;
            }
            _targetTrans = targetTrans;

            // Disabling and re-enabling the agent re-initialises it at its current position before
            // any state issues movement.
            _navMeshAgent.enabled = false;
            _navMeshAgent.enabled = true;

            // The state machine exists only from here on, so SetDeadState and ChangeState require
            // Start to have reached this point.
            FSM = new FSM.FiniteStateMachine<HumanoidInput, States>(this);
            FSM.RegisterState(_idleState);
            FSM.RegisterState(_waitState);
            FSM.RegisterState(_attackState);
            FSM.RegisterState(_deadState);

            FSM.ChangeState(_idleState.StateID);
        }

        public void SetDeadState() => FSM.ChangeState(_deadState.StateID);
        public void ChangeState(States newState) => FSM.ChangeState(newState);

        private void Update()
        {
            if (_targetTrans == null)
                return;

            // Squared distances avoid a square root. With _activateDistance 50 the limit is 2500,
            // so a target 40 units away (1600) activates the NPC. Aggression activates it at any
            // distance.
            bool update = Vector3.SqrMagnitude(_selfTrans.position - _targetTrans.position) < _activateDistance * _activateDistance || _isAgressive;

            // The animator is switched off whenever the NPC is inactive.
            _anim.enabled = update;
            if (!update)
                return;

            _navMeshAgent.speed = _isAgressive ? _runSpeed : _walkSpeed;
            // Animation speed is agent speed times a factor. For example, run speed 6 with
            // _runKoef 0.5 gives 3.
            _anim.SetFloat(AnimatorHashes.MoveSpeed, _navMeshAgent.speed * (_isAgressive ? _runKoef : _walkKoef));

            // Speeds are still applied before Start finishes, but states only run once the machine
            // exists.
            if (FSM == null)
                return;

            FSM.Update();
        }

        public Transform GetSelfTransform() => _selfTrans;
        public CharacterMover GetCharacterMover() => _charMover;
        public CharacterAttacker GetCharacterAttacker() => _charAttacker;
        public NavMeshAgent GetNavMeshAgent() => _navMeshAgent;
        public Transform GetTargetTransform() => _targetTrans;
        public Animator GetAnim() => _anim;
        public MoveStyleManager GetMoveStyleManager() => _moveStyleManager;
        public void SetAgression(bool state) => _isAgressive = state;
        public bool GetIsAgressive() => _isAgressive;
        /// <summary>
        /// Picks a random point within radius, snaps it to the navmesh within twice that radius,
        /// and rejects it if it lies below _waterHeight. The NPC's own position must snap within 15
        /// units, and a complete path must join the two points. On any failure it returns false
        /// with the current position.
        /// </summary>
        public bool GetRandomNavPoint(float radius, out Vector3 newRandomPos)
        {
            newRandomPos = _selfTrans.position;

            var center = _selfTrans.position;
            var randomPos = center + Random.insideUnitSphere * radius;

            var navResult = new NavMeshHit();
            var result = NavMesh.SamplePosition(randomPos, out navResult, radius * 2, NavMesh.AllAreas);
            if (!result)
                return false;

            var randomNavPos = navResult.position;
            if (randomNavPos.y < _waterHeight)
                return false;

            var centerResult = new NavMeshHit();
            result = NavMesh.SamplePosition(center, out centerResult, 15, NavMesh.AllAreas);
            if (!result)
                return false;

            var path = new NavMeshPath();
            NavMesh.CalculatePath(centerResult.position, randomNavPos, NavMesh.AllAreas, path);
            if (path.status != NavMeshPathStatus.PathComplete)
                return false;

            newRandomPos = randomNavPos;
            return true;
        }

        /// <summary>
        /// Needs a target, so it must not run before Start assigns one. With min 3 and max 10, a
        /// target 2 units away is found whatever the facing. At 5 units it is inside max (25 &lt;
        /// 100) but not min (25 ≥ 9), so it also needs the field-of-view check.
        /// </summary>
        public bool FindEnemy(float minCathRadius, float maxCatchRadius, float FOVAngle)
        {
            var sqrDelta = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);
            bool near = sqrDelta < minCathRadius * minCathRadius;
            if (near)
                return true;

            bool isTargetClose = sqrDelta < maxCatchRadius * maxCatchRadius;
            bool isTargetLooking = _selfTrans.IsInFOVInAngles(_targetTrans, FOVAngle);
            if (isTargetClose)
                if (isTargetLooking)
                    return true;

            return false;
        }

        /// <summary>
        /// Any heard noise makes the NPC aggressive.
        /// </summary>
        public override void Listen() => SetAgression(true);
    }
}
