/*
 * A tutor state that attacks on the spot. Each Execute sends zero stick input and aims at a point
 * 1.5 units above the player's origin while holding the attack input. Enter and Exit do nothing,
 * and this class never leaves the state.
 */
using FSM;
using UnityEngine;
using Core.Character.AI;

namespace Tutorial
{
    public class AttackPlayer : FSMState<HumanoidTutorInput, HumanoidTutorInput.States>
    {
        public override HumanoidTutorInput.States StateID
        {
            get { return HumanoidTutorInput.States.AttackPlayer; }
        }
        
        public override void Enter()
        {
            
        }

        public override void Execute()
        {
            Transform selfTrans = _entity.GetSelfTrans();
            Vector2 moveStickInputs = Vector2.zero;
            Transform playerTrans = _entity.GetPlayerTrans();
            Vector3 targetPos = playerTrans.position + Vector3.up * 1.5f;
            _entity.GetCharacterMover().SetMoveInputs(moveStickInputs, targetPos, true);
            _entity.GetCharacterAttacker().SetAttackInputs(true);
        }

        public override void Exit()
        {
            
        }
    }
}
