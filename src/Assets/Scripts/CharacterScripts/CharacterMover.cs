using UnityEngine;

namespace Core.Character
{
    /// <summary>
    /// Передвижение персонажа: ввод движения уходит в аниматор (Vert/Hor, шаги даёт анимация),
    /// корпус поворачивается к точке взгляда, голова смотрит на неё через IK.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class CharacterMover : MonoBehaviour
    {
        [SerializeField] private float _moveSens = 5f;
        [SerializeField] private float _rotationSpeed = 5f;
        [SerializeField] private float _lookAtWeight = 1f;
        [SerializeField] private float _lookAtDistance = 10f;

        private Animator _anim;
        private Transform _selfTrans;

        private Vector2 _moveInput;
        private Vector3 _targetPos;
        private bool _isRotate;

        private void Awake()
        {
            _anim = GetComponent<Animator>();
            _selfTrans = transform;
            ResetInputs();
        }

        /// <summary>
        /// Ввод на кадр: движение в локальных осях (x — вбок, y — вперёд), точка взгляда
        /// и нужно ли поворачивать корпус к ней.
        /// </summary>
        public void SetMoveInputs(Vector2 moveInput, Vector3 targetPos, bool isRotate)
        {
            _moveInput = moveInput;
            _targetPos = targetPos;
            _isRotate = isRotate;
        }

        public Vector3 GetTargetPos()
        {
            return _targetPos;
        }

        /// <summary>
        /// Стоять на месте и смотреть прямо перед собой.
        /// </summary>
        public void ResetInputs()
        {
            _moveInput = Vector2.zero;
            _targetPos = _selfTrans.position + _selfTrans.forward * _lookAtDistance;
            _isRotate = false;
        }

        public void SetStateInput(float state)
        {
            _anim.SetFloat(AnimatorHashes.State, state);
        }

        private void Update()
        {
            _anim.SetFloat(AnimatorHashes.Vert, _moveInput.y, 1f / _moveSens, Time.deltaTime);
            _anim.SetFloat(AnimatorHashes.Hor, _moveInput.x, 1f / _moveSens, Time.deltaTime);

            if (!_isRotate)
            {
                return;
            }

            Vector3 direction = _targetPos - _selfTrans.position;
            direction.y = 0;
            if (direction.sqrMagnitude < 0.0001f)
            {
                return;
            }

            _selfTrans.rotation = Quaternion.Lerp(_selfTrans.rotation, Quaternion.LookRotation(direction),
                Time.deltaTime * _rotationSpeed);
        }

        private void OnAnimatorIK(int layerIndex)
        {
            _anim.SetLookAtWeight(_lookAtWeight, 0f, 1f, 1f, 0.5f);
            _anim.SetLookAtPosition(_targetPos);
        }
    }
}
