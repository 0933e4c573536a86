/*
 * Turns movement axes and mouse motion into a move vector and a world-space aim point for a
 * first-person character. Init must run first: it stores the head bone and creates a parentless
 * target object. The mouse steers that object's rotation, or it is turned toward a look-at
 * transform when one is set. Each frame the pitch is wrapped and clamped, then the target is
 * placed at the rotated offset from the head and its position is returned.
 */
using Core.Settings;
using UnityEngine;

namespace Core.Character.InputSpace
{
    [System.Serializable]
    public class MovingInput
    {
        [Header("Names")]
        [SerializeField] private string _moveVertInput = "Vertical";
        [SerializeField] private string _moveHorInput = "Horizontal";
        [SerializeField] private string _mouseVertInput = "Mouse Y";
        [SerializeField] private string _mouseHorInput = "Mouse X";

        [Header("Target")]
        [SerializeField] private Vector3 _targetOffset = new Vector3(0, 0, 10);
        [SerializeField] private float _targetSens = 3f;
        [SerializeField] private Transform _lookAtTrans;
        [SerializeField] private float _lookAtTargetSens = 3f;
        [SerializeField][Header("Max values"), Tooltip("Degrees")] private float _minLimit = -10f;
        [SerializeField][Tooltip("Degrees")] private float _maxLimit = 80f;

        /// <summary>
        /// Created by Init with no parent, so its local rotation and euler angles equal its world
        /// ones.
        /// </summary>
        private Transform _targetTrans;
        private Transform _headTrans;
        /// <summary>
        /// Keeps the pitch and yaw between frames; in look-at mode it is the smoothed angle that
        /// chases the exact direction to the target.
        /// </summary>
        private Vector3 _newTargetAngle;

        public MovingInput()
        {

        }

        private void OnEnable()
        {
            SettingsController.onSettingsUpdated += UpdateSettings;
        }
        private void OnDisable()
        {
            SettingsController.onSettingsUpdated -= UpdateSettings;
        }

        private void UpdateSettings()
        {
            _targetSens = SettingsController.GetSettingsByType(SettingsController.SettingsType.Sensetivity);
        }

        public void Init(Transform headTrans)
        {
            _headTrans = headTrans;

            _targetTrans = new GameObject("CharTarget").transform;
            _targetTrans.rotation = headTrans.root.rotation;
            _newTargetAngle = Vector3.zero;
        }

        /// <summary>
        /// Sets inputs from first-person player.
        /// </summary>
        public void SetInputs(out Vector2 moveInput, out Vector3 targetPos, float deltaTime)
        {
            SetInputs(out moveInput);

            float mouseVertic = CustomInput.CustomAxis.AllAxis[_mouseVertInput].GetAxisValue();
            float mouseHoriz = CustomInput.CustomAxis.AllAxis[_mouseHorInput].GetAxisValue();

            if (_lookAtTrans == null)
            {
                // Lerping toward the current angle plus the scaled mouse delta covers only part of
                // it. With mouse 1, sensitivity 3 and a factor of 0.02 × 3, the goal is 3 degrees
                // away and the step is 0.18 degrees.
                _newTargetAngle.y = Mathf.LerpAngle(_targetTrans.localEulerAngles.y,
                _targetTrans.localEulerAngles.y + mouseHoriz * _targetSens,
                deltaTime * _lookAtTargetSens);

                _newTargetAngle.x = Mathf.LerpAngle(_targetTrans.localEulerAngles.x,
                _targetTrans.localEulerAngles.x - mouseVertic * _targetSens,
                deltaTime * _lookAtTargetSens);
            }

            else
            {
                Vector3 direction = _lookAtTrans.position - _headTrans.position;
                float distance = direction.magnitude;
                Vector3 normalizeDir = direction / distance;

                // Facing the target straight at the look-at point yields the exact angles. The
                // lines below ease the stored angle toward them, and the result overwrites this
                // rotation further down.
                _targetTrans.forward = normalizeDir;

                _newTargetAngle.y = Mathf.LerpAngle(_newTargetAngle.y,
                _targetTrans.localEulerAngles.y,
                deltaTime * _lookAtTargetSens);

                _newTargetAngle.x = Mathf.LerpAngle(_newTargetAngle.x,
                _targetTrans.localEulerAngles.x,
                deltaTime * _lookAtTargetSens);
            }
            
            // Euler angles come back in 0..360, so a slight upward pitch of 350 becomes -10 here.
            // Without this it would clamp to the 80 maximum and flip downward.
            if(_newTargetAngle.x > 180)
            {
                _newTargetAngle.x -= 360;
            }

            _newTargetAngle.x = Mathf.Clamp(_newTargetAngle.x,
                _minLimit,
                _maxLimit);
            
            _targetTrans.localEulerAngles = _newTargetAngle;

            // Puts the target at the offset turned by the current rotation from the head, e.g. 10
            // units straight ahead with the default offset.
            _targetTrans.position = _targetTrans.localRotation * _targetOffset + _headTrans.position;
            targetPos = _targetTrans.position;
        }

        public void SetInputs(out Vector2 moveInput)
        {
            float moveVert = Mathf.Clamp(
                CustomInput.CustomAxis.AllAxis[_moveVertInput].GetAxisValue(), -1, 1);

            float moveHoriz = Mathf.Clamp(
                CustomInput.CustomAxis.AllAxis[_moveHorInput].GetAxisValue(), -1, 1);

            moveInput.x = moveHoriz;
            moveInput.y = moveVert;
        }

        public void SetLookAtTarget(Transform lookAtTrans)
        {
            _lookAtTrans = lookAtTrans;
        }
    }
}
