/*
 * Drives the player each frame: it gathers move input and an aim point from the first-person
 * input, zeroes movement while the static lock flag is set, and passes both to the mover. It then
 * shifts the character controller's capsule forward or back by head pitch and forwards attack
 * presses to the attacker. A look-at target set from outside is stored and also pushed into the
 * moving input.
 */
using UnityEngine;

namespace Core.Character.InputSpace
{
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>
        /// Static, so setting it freezes movement for every PlayerInput instance, while the aim
        /// point keeps updating.
        /// </summary>
        public static bool IsLockMove;
        [SerializeField] private MovingInput _firstPersonMoving;
        [SerializeField] private AttackInput _attack;

        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;
        private CharacterController _charContr;

        private Transform _headTrans;
        private Transform _target;

        public PlayerInput()
        {

        }

        private void Start()
        {
            _charContr = GetComponent<CharacterController>();
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();
            _headTrans = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);

            _firstPersonMoving.Init(_headTrans);
        }

        private void Update()
        {
            Vector2 moveInput = Vector2.zero;
            Vector3 targetPos = Vector3.zero;

            _firstPersonMoving.SetInputs(out moveInput, out targetPos, Time.deltaTime);

            if (IsLockMove)
            {
                moveInput = Vector2.zero;
            }

            _charMover.SetMoveInputs(moveInput, targetPos, true);

            float eulerAngX = _headTrans.eulerAngles.x;

            if(eulerAngX > 180)
            {
                eulerAngX -= 360;
            }

            Vector3 center = _charContr.center;
            // Pitch from -80 to 80 maps to t from 0 to 1. Looking up at -80 gives z -0.3, level
            // gives 0, and looking down at 80 gives 0.3; Mathf.Lerp clamps anything beyond that.
            center.z = Mathf.Lerp(-0.3f, 0.3f, (eulerAngX + 80) / (160f));
            _charContr.center = center;

            bool isAttack = false;

            _attack.SetInputs(out isAttack);

            if(isAttack == true)
            {
                _charAttacker.SetAttackInputs();
            }
        }

        public CharacterMover GetCharacterMover()
        {
            return _charMover;
        }

        public MovingInput GetFirstPersonMovingInput()
        {
            return _firstPersonMoving;
        }

        public Transform GetLookTarget()
        {
            return _target;
        }

        public void SetLookAtTarget(Transform target)
        {
            _target = target;
            _firstPersonMoving.SetLookAtTarget(target);
        }
    }
}
