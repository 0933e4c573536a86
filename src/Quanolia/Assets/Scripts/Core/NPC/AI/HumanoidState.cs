/*
 * Drives a humanoid NPC through idle, wandering, attack and dead behaviours, each an FSM state
 * bound to a HumanoidInput entity. In Enter, each state fetches the transform and NavMeshAgent
 * from the entity. Each frame, Execute turns the agent's world velocity into local move input and
 * passes it, with a smoothed look point, to the character mover, so the NavMeshAgent plans the
 * path while the mover animates it. Idle hands off to Walk after a timeout, and Walk returns to
 * Idle on arrival or when no point is found. Both jump to Attack when an enemy is seen or the
 * aggression flag is set, and Attack sets that flag on entry.
 */
using Core.Audio;
using Core.Environments;
using FSM;
using GALMEZA;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    /// <summary>
    /// Idle behaviour: no destination is set here, so the velocity fed to the mover is whatever the
    /// agent still has, while the look point drifts toward a spot ahead of the character.
    /// </summary>
    [Serializable]
    public class IdleState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        [SerializeField]
        private Vector3 _lookAtOffset = Vector3.up;
        [SerializeField]
        private float _maxCatchRadius = 12f;
        [SerializeField]
        private float _minCatchRadius = 0.5f;
        [SerializeField]
        private float _FOVAngle = 45f;

        [SerializeField]
        private float _waitingTime = 20f;

        [SerializeField]
        private MoveStyle _moveStyle = MoveStyle.Walk;
        [SerializeField]
        private float _moveSpeed = 2.25f;

        private Transform _selfTrans;
        private Transform _targetTrans;
        private NavMeshAgent _navMeshAgent;

        /// <summary>
        /// Time.time captured in Enter; Execute compares the elapsed time against _waitingTime, so
        /// each entry restarts the wait, 20 seconds by default.
        /// </summary>
        private float _timer;

        public override HumanoidInput.States StateID => HumanoidInput.States.Idle;

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();
            _navMeshAgent = _entity.GetNavMeshAgent();

            _entity.GetAnim().SetFloat(AnimatorHashes.MoveSpeed, _moveSpeed);
            _navMeshAgent.speed = _moveSpeed;
            _entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
            _timer = Time.time;
        }

        public override void Execute()
        {
            var moveInput = Vector2.zero;

            // Agent velocity expressed in the character's local frame: x is strafe and z is
            // forward, and these become the mover's 2D input.
            var localVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            moveInput.x = localVelocity.x;
            moveInput.y = localVelocity.z;

            var lookVector = _entity.GetCharacterMover().GetTargetPos();
            // Point 10 units in front of the character, raised by _lookAtOffset, so an idle NPC
            // keeps looking ahead.
            var anotherLookVector = _selfTrans.position + _selfTrans.forward * 10 + _lookAtOffset;
            // Lerp clamps t to 0..1: with an angularSpeed of 30 and a 0.02 s frame, t is 0.6 and
            // the look point moves 60% of the way, while any product of 1 or more snaps straight
            // to the target.
            var moveT = Time.deltaTime * _navMeshAgent.angularSpeed;
            lookVector = Vector3.Lerp(lookVector, anotherLookVector, moveT);
            _entity.GetCharacterMover().SetMoveInputs(moveInput, lookVector, true);

            var deltaTime = Time.time - _timer;
            if (deltaTime > _waitingTime)
                _entity.ChangeState(HumanoidInput.States.Walk);

            // Attack is entered either on an enemy found between the catch radii and inside the
            // field of view angle, or on the entity's aggression flag.
            bool isEnemy = _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle);
            bool isAgressive = _entity.GetIsAgressive();
            if (isEnemy || isAgressive)
                _entity.ChangeState(HumanoidInput.States.Attack);
        }

        public override void Exit()
        {
            // Stopping and clearing the path leaves the agent at rest for whichever state follows.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }

    /// <summary>
    /// Wandering behaviour registered under the Walk ID: it picks a random point within
    /// _walkRadius, walks there and goes back to Idle on arrival.
    /// </summary>
    [Serializable]
    public class WaitState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        [SerializeField]
        private float _walkRadius = 25f;
        [SerializeField]
        private float _stoppingDistance = 2f;

        [SerializeField]
        private Vector3 _lookAtOffset = Vector3.up;
        [SerializeField]
        private float _maxCatchRadius = 12f;
        [SerializeField]
        private float _minCatchRadius = 0.5f;
        [SerializeField]
        private float _FOVAngle = 60f;

        [SerializeField]
        private MoveStyle _moveStyle = MoveStyle.Walk;
        [SerializeField]
        private float _moveSpeed = 2.25f;

        /// <summary>
        /// Destination chosen in Enter, also used as the look target so the character faces where
        /// it walks.
        /// </summary>
        private Vector3 _navPoint;

        private Transform _selfTrans;
        private Transform _targetTrans;
        private NavMeshAgent _navMeshAgent;

        public override HumanoidInput.States StateID => HumanoidInput.States.Walk;

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();
            _navMeshAgent = _entity.GetNavMeshAgent();

            // When no point is found, the state switches to Idle and returns before any
            // destination or speed is set.
            if (!_entity.GetRandomNavPoint(_walkRadius, out _navPoint))
            {
                _entity.ChangeState(HumanoidInput.States.Idle);
                return;
            }

            _navMeshAgent.SetDestination(_navPoint);
            // Unpausing is needed because the Exit of every moving state leaves the agent stopped.
            _navMeshAgent.isStopped = false;

            _entity.GetAnim().SetFloat(AnimatorHashes.MoveSpeed, _moveSpeed);
            _navMeshAgent.speed = _moveSpeed;
            _entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
        }

        public override void Execute()
        {
            var moveInput = Vector2.zero;

            var localVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            moveInput.x = localVelocity.x;
            moveInput.y = localVelocity.z;

            var lookVector = _entity.GetCharacterMover().GetTargetPos();
            var moveT = Time.deltaTime * _navMeshAgent.angularSpeed;
            lookVector = Vector3.Lerp(lookVector, _navPoint + _lookAtOffset, moveT);
            _entity.GetCharacterMover().SetMoveInputs(moveInput, lookVector, true);

            // Squared distances avoid a square root: with the default 2 unit stopping distance,
            // the switch happens below 4.
            var sqrDelta = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
            if (sqrDelta < _stoppingDistance * _stoppingDistance)
                _entity.ChangeState(HumanoidInput.States.Idle);

            bool isEnemy = _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle);
            bool isAgressive = _entity.GetIsAgressive();
            if (isEnemy || isAgressive)
                _entity.ChangeState(HumanoidInput.States.Attack);
        }

        public override void Exit()
        {
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }

    /// <summary>
    /// Chase-and-strike behaviour: each frame it follows the target's nearest navmesh position and
    /// raises the attack input when within reach.
    /// </summary>
    [Serializable]
    public class AttackState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        [SerializeField]
        private float _stoppingDistance = 2f;
        [SerializeField]
        private float _attackDistance = 2.5f;

        [SerializeField]
        private MoveStyle _moveStyle = MoveStyle.Run;
        [SerializeField]
        private float _moveSpeed = 3f;

        /// <summary>
        /// Not reset in Enter, so the look point continues from where the last attack left it, and
        /// starts at the world origin the first time.
        /// </summary>
        private Vector3 _lookVector;
        private Vector3 _navPoint;

        /// <summary>
        /// A property, not a cached field, so a target changed on the entity while attacking is
        /// picked up on the next access.
        /// </summary>
        private Transform _targetTrans => _entity.GetTargetTransform();
        private Transform _selfTrans;
        private NavMeshAgent _navMeshAgent;

        public override HumanoidInput.States StateID => HumanoidInput.States.Attack;

        public override void Enter()
        {
            // Raises the entity's aggression flag, which Idle and Walk check when deciding to
            // enter this state.
            _entity.SetAgression(true);
            _selfTrans = _entity.GetSelfTransform();
            _navMeshAgent = _entity.GetNavMeshAgent();

            _navMeshAgent.ResetPath();
            _navMeshAgent.isStopped = false;
            _entity.GetAnim().SetFloat(AnimatorHashes.MoveSpeed, _moveSpeed);
            _navMeshAgent.speed = _moveSpeed;
            _entity.GetMoveStyleManager().SetMoveStyle(_moveStyle);
        }

        public override void Execute()
        {
            var navResult = new NavMeshHit();
            // Target projected onto the navmesh within 15 units; if nothing is found, the frame
            // returns early and no move, look or attack inputs are sent.
            var result = NavMesh.SamplePosition(_targetTrans.position, out navResult, 15, NavMesh.AllAreas);
            if (!result)
                return;
            _navPoint = navResult.position;
            var sqrDelta = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);
            // The agent halts inside _stoppingDistance of the projected point but still receives
            // the destination, so it moves again once the target pulls away.
            _navMeshAgent.isStopped = sqrDelta < _stoppingDistance * _stoppingDistance;

            _navMeshAgent.SetDestination(_navPoint);

            var moveInput = Vector2.zero;
            var localVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            moveInput.x = localVelocity.x;
            moveInput.y = localVelocity.z;

            // Aims 1.5 units along the target's up axis from its pivot.
            var anotherLookVector = _targetTrans.position + _targetTrans.up * 1.5f;
            var moveT = Time.deltaTime * _navMeshAgent.angularSpeed;
            _lookVector = Vector3.Lerp(_lookVector, anotherLookVector, moveT);
            _entity.GetCharacterMover().SetMoveInputs(moveInput, _lookVector, true);

            // Reach is measured to the target's actual position, not the projected one: with 2.5
            // units, the attack input is true below 6.25.
            sqrDelta = Vector3.SqrMagnitude(_selfTrans.position - _targetTrans.position);
            bool attackInput = sqrDelta < _attackDistance * _attackDistance;
            _entity.GetCharacterAttacker().SetAttackInputs(attackInput);
        }

        public override void Exit()
        {
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }

    [Serializable]
    public class DeadState : FSMState<HumanoidInput, HumanoidInput.States>
    {
        public override HumanoidInput.States StateID => HumanoidInput.States.Dead;
        private NavMeshAgent _navMeshAgent;

        public override void Enter()
        {
            _navMeshAgent = _entity.GetNavMeshAgent();
            // The agent is stopped before it is disabled; Execute and Exit do nothing, so the NPC
            // stays put.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.enabled = false;
        }

        public override void Execute() { }

        public override void Exit() { }
    }


    [Serializable]
    public class FleeState
    {

    }
}
