/*
 * A tutor state that chases the player. The NavMeshAgent only plans the path; the character mover
 * does the moving. Enter switches to running. Execute turns the agent's velocity into stick input
 * and requests AttackPlayer once within 2.5 units. Exit stops the agent and clears its path.
 */
using FSM;
using UnityEngine;
using UnityEngine.AI;
using Core.Character;
using Core.Character.AI;

namespace Tutorial
{
    public class MoveToPlayer : FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        private float _attackDistance = 2.5f;

        public override HumanoidTutorInput.States StateID
        {
            get { return HumanoidTutorInput.States.MoveToPlayer; }
        }
        
        public override void Enter()
        {
            _entity.GetMoveStyleManager().SetMoveStyle(MoveStyle.Run);
        }

        public override void Execute()
        {
            Transform selfTrans = _entity.GetSelfTrans();
            Vector2 moveStickInputs = Vector2.zero;
            Transform playerTrans = _entity.GetPlayerTrans();
            NavMeshAgent navMeshAgent = _entity.GetNavMeshAgent();
            // Converting the agent's velocity into local space makes x the sideways part and z the
            // forward part, which become the stick's x and y.
            Vector3 targetDir = selfTrans.InverseTransformDirection(navMeshAgent.velocity);
            Vector3 targetPos = playerTrans.position + Vector3.up * 1.5f;
            navMeshAgent.SetDestination(playerTrans.position);

            float sqrDist = Vector3.SqrMagnitude(playerTrans.position - selfTrans.position);

            // Execute does not return after this call, so the move inputs below are still sent
            // this frame.
            if (sqrDist < _attackDistance * _attackDistance)
                _entity.ChangeState(HumanoidTutorInput.States.AttackPlayer);

            moveStickInputs.x = targetDir.x;
            moveStickInputs.y = targetDir.z;
            // The stick is scaled by distance minus 2.5, clamped to 0 to 1. At 3 units the scale
            // is 0.5, at 3.5 or more it is 1, and at 2.5 or less it is 0.
            moveStickInputs *= Mathf.Clamp(Mathf.Sqrt(sqrDist) - _attackDistance, 0.0f, 1.0f);
            _entity.GetCharacterMover().SetMoveInputs(moveStickInputs, targetPos, true);
        }

        public override void Exit()
        {
            NavMeshAgent navMeshAgent = _entity.GetNavMeshAgent();
            navMeshAgent.isStopped = true;
            navMeshAgent.ResetPath();
        }
    }
}
