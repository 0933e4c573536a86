/*
 * Maps the current move style to an animator blend value (crouch -1, walk 0, run 1) and eases the
 * Sneak parameter toward it every frame. This happens only when the animator has that parameter.
 * The style is set from outside and read back as the stored enum.
 */
using UnityEngine;

namespace Core.Character
{
    public class MoveStyleManager : MonoBehaviour
    {
        private Animator _anim;

        [SerializeField] private MoveStyle _moveStyle = MoveStyle.Walk;
        [SerializeField] private float _sens = 5;

        private float _style;
        private bool _containSneak;

        public MoveStyleManager()
        {

        }

        private void Start()
        {
            _anim = GetComponent<Animator>();
            _containSneak = _anim.ContainsParam(AnimatorHashes.Sneak);
        }

        public MoveStyle GetMoveStyle()
        {
            return _moveStyle;
        }

        public void SetStyleToRun()
        {
            if(_moveStyle == MoveStyle.Run)
            {
                return;
            }
            // Leaves the style unchanged; when the character is not already running, it only
            // releases the Sit button.
            CustomInput.CustomButton.AllButtons1["Sit"].Release();
        }

        public void SetMoveStyle(MoveStyle moveStyle)
        {
            _moveStyle = moveStyle;
        }

        private void Update()
        {
            switch (_moveStyle)
            {
                case MoveStyle.Crouch:
                    _style = -1;
                    break;
                case MoveStyle.Walk:
                    _style = 0;
                    break;
                case MoveStyle.Run:
                    _style = 1;
                    break;
            }

            if (_containSneak)
            {
                // The damp time is 1 / _sens, so the default of 5 gives 0.2 seconds to approach
                // the new value.
                _anim.SetFloat(AnimatorHashes.Sneak, _style,
                    1f / _sens, Time.deltaTime);
            }
        }
    }
}
