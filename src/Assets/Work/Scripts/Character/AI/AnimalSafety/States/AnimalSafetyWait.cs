/*
 * Idle state: it eases the movement animation to zero and, each frame, switches to Flee if the
 * fled flag is set or an enemy is detected, or to Walk after _waitingTime seconds.
 */
using FSM;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    [System.Serializable]
    public class AnimalSafetyWait : FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private float _maxCatchRadius = 10;
        [SerializeField] private float _minCatchRadius = 3;
        [SerializeField] private float _FOVAngle = 60;
        [SerializeField] private float _stopSpeed = 7;
        [SerializeField] private float _waitingTime = 20;

        private float _timer;
        private Animator _anim;

        public override SafetyInput.States StateID
        {
            get { return SafetyInput.States.Wait; }
        }

        public override void Enter()
        {
            _timer = Time.time;
            _anim = _entity.GetAnimator();
            _entity.SetFleed(false);
        }

        public override void Execute()
        {
            // The damp time is 1 / _stopSpeed, about 0.14 s at the default of 7.
            _anim.SetFloat(AnimatorHashes.Vert, 0, 1 / _stopSpeed, Time.deltaTime);

            // The flag is cleared on Enter, so here it triggers flight only if it is set again
            // during the wait.
            if (_entity.GetFleed() || _entity.FindEnemy(_minCatchRadius, _maxCatchRadius, _FOVAngle))
            {
                _entity.ChangeState(SafetyInput.States.Flee);
                return;
            }

            // With the default of 20, Walk begins once more than 20 seconds have passed since
            // Enter.
            if (_waitingTime < Time.time - _timer)
            {
                _entity.ChangeState(SafetyInput.States.Walk);
                return;
            }
        }

        public override void Exit()
        {
        }
    }
}
