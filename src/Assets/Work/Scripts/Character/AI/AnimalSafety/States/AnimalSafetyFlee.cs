/*
 * Flee state: on entry it picks a random NavMesh point within _runRadius, sends the agent there
 * and marks the animal as fled. If no point is found, it drops to Wait instead. Each frame it
 * feeds the agent's forward speed to the animator and returns to Wait on arrival. Leaving the
 * state stops the agent and clears its path.
 */
using FSM;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    [System.Serializable]
    public class AnimalSafetyFlee : FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private float _runRadius = 50;
        [SerializeField] private float _stoppingDistance = 1;
        
        private Vector3 _navPoint;
        private Transform _selfTrans;
        private NavMeshAgent _navMeshAgent;
        private Animator _anim;

        public override SafetyInput.States StateID
        {
            get { return SafetyInput.States.Flee; }
        }

        public override void Enter()
        {
            _selfTrans = _entity.GetSelfTransform();
            _navMeshAgent = _entity.GetNavMeshAgent();
            _anim = _entity.GetAnimator();

            if (!_entity.GetRandomNavPoint(_runRadius, out _navPoint))
            {
                _entity.ChangeState(SafetyInput.States.Wait);
                return;
            }

            // The old path is cleared while the agent is stopped, then the new destination is set
            // and movement resumes.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
            _navMeshAgent.SetDestination(_navPoint);
            _navMeshAgent.isStopped = false;
            _entity.SetFleed(true);
        }

        public override void Execute()
        {
            Vector2 velocity = Vector2.zero;
            // Velocity is turned into the animal's local space; its z part is the forward speed,
            // clamped to [-1, 1] for the run blend.
            var tempVelocity = _selfTrans.InverseTransformDirection(_navMeshAgent.velocity);
            velocity.x = tempVelocity.x;
            velocity.y = tempVelocity.z;

            _anim.SetFloat(AnimatorHashes.Vert, Mathf.Clamp(velocity.y, -1f, 1f));

            var sqrDistance = Vector3.SqrMagnitude(_navPoint - _selfTrans.position);

            // Squared distances avoid a square root; with _stoppingDistance 1, the animal has
            // arrived once it is within 1 unit.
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
