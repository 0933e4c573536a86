/*
 * Moves the object with the Vertical and Horizontal input axes. It passes its measured local
 * velocity, scaled by _speed, to every child CharacterMover, aimed at a point 10 units ahead and 1
 * unit up. Every child Animator gets _speed as its move speed each frame.
 */
using Core.Character;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SimpleMoving : MonoBehaviour
{
    [SerializeField] private float _speed = 3f;

    private CharacterMover[] _charMovers;
    private Animator[] _anims;
    private Transform _selfTrans;
    private Vector3 _oldPos;

    private void Start()
    {
        _charMovers = GetComponentsInChildren<CharacterMover>();
        _anims = GetComponentsInChildren<Animator>();
        _selfTrans = transform;
    }

    private void Update()
    {
        var moveInput = Vector2.zero;

        // Velocity comes from the position change since the last frame, so it reflects the
        // previous frame's step. Local x becomes strafe input and local z becomes forward input.
        var worldSpaceVelocity = (_selfTrans.position - _oldPos) / UnityEngine.Time.deltaTime;
        var _localVelocity = _selfTrans.InverseTransformDirection(worldSpaceVelocity);
        _oldPos = _selfTrans.position;
        moveInput.x = _localVelocity.x;
        moveInput.y = _localVelocity.z;
        // Dividing by _speed makes full-speed motion about 1. For example, moving forward at 3
        // with _speed 3 gives (0, 1).
        moveInput /= _speed;

        Debug.Log(moveInput);

        for (int i = 0; i < _charMovers.Length; i++)
        {
            _charMovers[i].SetMoveInputs(moveInput, _selfTrans.position + (_selfTrans.forward * 10) + Vector3.up, true);
        }

        for (int i = 0; i < _anims.Length; i++)
        {
            _anims[i].SetFloat(AnimatorHashes.MoveSpeed, _speed);
        }

        // The move comes after the measurement, so this frame's step is read on the next frame.
        _selfTrans.position += _selfTrans.forward * _speed * Time.deltaTime * Input.GetAxis("Vertical");
        _selfTrans.position += _selfTrans.right * _speed * Time.deltaTime * Input.GetAxis("Horizontal");
    }
}
