/*
 * Wander state: on entry it picks a random NavMesh point within the small _walkRadius and walks
 * there, clearing the fled flag. If no point is found, it falls back to Wait. Each frame it drives
 * the animator with the agent's forward speed, switches to Flee on a detected threat and to Wait
 * on arrival. Exit stops the agent and clears its path.
 */
using FSM;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    [System.Serializable]
    public class AnimalSafetyWalk : FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private float _walkRadius = 5;
        [SerializeField] private float _stoppingDistance = 1;
        [SerializeField] private float _maxCatchRadius = 10;
        [SerializeField] private float _minCatchRadius = 3;
        [SerializeField] private float _FOVAngle = 60;

        private Vector3 _navPoint;
        private Transform _selfTrans;
        private Transform _targetTrans;
        private NavMeshAgent _navMeshAgent;
        private Animator _anim;

        public override SafetyInput.States StateID
        {
            get { return SafetyInput.States.Walk; }
        }

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _targetTrans = _entity.GetTargetTransform();
            _navMeshAgent = _entity.GetNavMeshAgent();
            _anim = _entity.GetAnimator();

            if (!_entity.GetRandomNavPoint(_walkRadius, out _navPoint))
            {
                _entity.ChangeState(SafetyInput.States.Wait);
                return;
            }

            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
            _navMeshAgent.SetDestination(_navPoint);
            _navMeshAgent.isStopped = false;
            _entity.SetFleed(false);
        }

        public override void Execute()
        {
            Vector2 velocity = Vector2.zero;
            var tempVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            velocity.x = tempVelocity.x;
            velocity.y = tempVelocity.z;

            // Clamping to [-0.5, 0.5] keeps the blend in the walking half of the range, which Flee
            // uses up to 1.
            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(velocity.y, -0.5f, 0.5f));

            var sqrDistance = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);

            // The threat test comes before the arrival test, so an enemy spotted on the final
            // frame still triggers flight rather than waiting.
            if (_entity.GetFleed() || _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle))
            {
                _entity.ChangeState(SafetyInput.States.Flee);
                return;
            }

            // With _stoppingDistance 1, arrival means a squared distance under 1, that is, within
            // 1 unit.
            if (sqrDistance < _stoppingDistance * _stoppingDistance)
            {
                _entity.ChangeState(SafetyInput.States.Wait);
                return;
            }
        }

        public override void Exit()
        {
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }
}
