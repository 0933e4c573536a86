/*
 * Makes a trader turn its head toward the player and change animations by distance. Each IK pass
 * compares the squared distance with _lookAtDistance and eases the look-at weight toward 1 or 0.
 * It fires Wave and clears HipHop when the player comes into range, and sets HipHop when the
 * player leaves. It needs an Animator layer with the IK pass enabled.
 */
using UnityEngine;

namespace Core.Character.AI
{
    public class TraderAI : MonoBehaviour
    {
        [SerializeField] private Vector3 _lookAtOffset = Vector3.up * 1.5f;
        [SerializeField] private float _lookAtDistance = 10.0f;
        [SerializeField] private float _lookAtFOV = 0.5f;
        [SerializeField] private float _lookAtSense = 5.0f;

        private Transform _playerTrans;
        private Animator _anim;

        private float _lookAtWeight;
        private bool _isPlayerNear;

        private void Start()
        {
            _playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
            _anim = GetComponent<Animator>();
        }

        void OnAnimatorIK(int layerIndex)
        {
            float sqrDist = Vector3.SqrMagnitude(transform.position - _playerTrans.position);
            bool isNear = sqrDist < (_lookAtDistance * _lookAtDistance);

            // The lerp factor is Time.deltaTime times _lookAtSense. At 60 fps with sense 5 it is
            // about 0.083, so the weight closes about 8% of the remaining gap each pass.
            _lookAtWeight = Mathf.Lerp(_lookAtWeight, isNear ? 1.0f : 0.0f, Time.deltaTime * _lookAtSense);

            if (isNear && !_isPlayerNear)
            {
                _anim.SetTrigger("Wave");
                _anim.SetBool("HipHop", false);
            }

            if (!isNear && _isPlayerNear)
                _anim.SetBool("HipHop", true);

            // Remembering the last result makes the Wave and HipHop changes fire only when the
            // player crosses the distance limit, not every frame.
            _isPlayerNear = isNear;

            _anim.SetLookAtWeight(_lookAtWeight, 0.25f, 0.5f, 0.75f, 1.0f);
            _anim.SetLookAtPosition(_playerTrans.position + _lookAtOffset);
        }
    }
}
