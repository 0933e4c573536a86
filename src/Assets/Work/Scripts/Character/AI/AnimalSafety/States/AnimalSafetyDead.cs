/*
 * Death state of the animal state machine: on entry it turns off the collider, halts and disables
 * the NavMeshAgent, fires the death animation trigger and clears the fled flag; it does nothing
 * per frame or on exit.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    [System.Serializable]
    public class AnimalSafetyDead : FSM.FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private Collider _collider;
        [SerializeField] private string _deadTriggerName = "IsDeath";

        private NavMeshAgent _navMeshAgent;
        private Animator _anim;

        public override SafetyInput.States StateID
        {
            get { return SafetyInput.States.Dead; }
        }

        public override void Enter()
        {
            _collider.enabled = false;
            _navMeshAgent = _entity.GetNavMeshAgent();
            // The agent is stopped while it is still enabled, because isStopped can only be set on
            // an active agent.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.enabled = false;
            _anim = _entity.GetAnimator();
            _anim.SetTrigger(_deadTriggerName);
            _entity.SetFleed(false);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }
}
