/*
 * Two tutorial states for HumanoidTutorInput. MoveToPlayer follows the player directly and hands
 * over to AttackPlayer within 5 units; AttackPlayer keeps chasing the player's navmesh position
 * and sets the attack input within 1 unit. Both read the player transform cached in Enter and turn
 * the agent's local velocity into mover input. No transition out of AttackPlayer is made here.
 */
using FSM;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI.Tutorial
{
    public class MoveToPlayer : FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        private Transform _selfTrans;
        private Transform _targetTrans;
        private CharacterMover _charMover;
        private NavMeshAgent _navMeshAgent;

        private float _changeStateDistance;

        public override HumanoidTutorInput.States StateID => HumanoidTutorInput.States.MoveToPlayer;

        public override void Enter()
        {
            // Compared as a squared distance of 25, so the switch happens just inside 5 units.
            _changeStateDistance = 5.0f;

            _selfTrans = _entity.GetSelfTrans();
            _targetTrans = _entity.GetPlayerTrans();
            _charMover = _entity.GetCharacterMover();
            _navMeshAgent = _entity.GetNavMeshAgent();
        }

        public override void Execute()
        {
            Vector2 input = Vector2.zero;
            // Destination is the raw player position, set every frame with no navmesh sampling.
            _navMeshAgent.SetDestination(_targetTrans.position);

            var localVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            input.x = localVelocity.x;
            input.y = localVelocity.z;

            // Looks straight at the player's pivot without smoothing, unlike AttackPlayer.
            _charMover.SetMoveInputs(input, _targetTrans.position, true);

            var delta = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);
            if (delta < _changeStateDistance * _changeStateDistance)
                _entity.ChangeState(HumanoidTutorInput.States.AttackPlayer);
        }

        public override void Exit()
        {
            // Clears the mover inputs before the next state takes over.
            _charMover.ResetInputs();
        }
    }

    public class AttackPlayer : FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        private Transform _selfTrans;
        private Transform _targetTrans;
        private NavMeshAgent _navMeshAgent;

        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;

        /// <summary>
        /// Starts at the world origin and is smoothed toward a point 1.5 units up the player, so
        /// the first frames turn gradually unless angularSpeed times the frame time reaches 1.
        /// </summary>
        private Vector3 _lookVector;

        private float _stoppingDistance;
        private float _attackDistance;

        public override HumanoidTutorInput.States StateID => HumanoidTutorInput.States.AttackPlayer;

        public override void Enter()
        {
            _stoppingDistance = 0.5f;
            _attackDistance = 1.0f;

            _selfTrans = _entity.GetSelfTrans();
            _targetTrans = _entity.GetPlayerTrans();
            _navMeshAgent = _entity.GetNavMeshAgent();

            _charMover = _entity.GetCharacterMover();
            _charAttacker = _entity.GetCharacterAttacker();
        }

        public override void Execute()
        {
            // One squared distance to the raw player position drives both checks: below 0.25 the
            // agent stops, and below 1.0 the attack input is set.
            float delta = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);
            _navMeshAgent.isStopped = delta < _stoppingDistance * _stoppingDistance;

            NavMeshHit navResult;
            // Uses a 50 unit sampling radius; if sampling fails, the previous destination is kept
            // and the inputs are still sent.
            var result = NavMesh.SamplePosition(_targetTrans.position, out navResult, 50, NavMesh.AllAreas);
            if (result)
                _navMeshAgent.SetDestination(navResult.position);

            Vector2 input = Vector2.zero;
            var localVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            input.x = localVelocity.x;
            input.y = localVelocity.z;

            var target = _targetTrans.position + _targetTrans.up * 1.5f;
            var moveT = Time.deltaTime * _navMeshAgent.angularSpeed;
            _lookVector = Vector3.Lerp(_lookVector, target, moveT);
            _charMover.SetMoveInputs(input, _lookVector, true);

            bool attack = delta < _attackDistance * _attackDistance;
            _charAttacker.SetAttackInputs(attack);
        }

        public override void Exit()
        {
            // Leaves the agent stopped with no path.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }
}
