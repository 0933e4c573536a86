/*
 * Moves and turns a camera along a chain of transforms. Each segment blends from point
 * _actualPoint-1 to _actualPoint over 1/_cameraSpeed seconds, then moves on to the next pair.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraMoverForTrailer : MonoBehaviour
{
    [SerializeField] Transform _trailerCamera;
    [SerializeField] Transform[] _cameraPoints;
    [SerializeField] float _cameraSpeed = 1f;

    private float _time;
    /// <summary>
    /// This starts at 1 because each segment runs from the previous index, so at least two points
    /// are needed.
    /// </summary>
    private int _actualPoint = 1;

    private void Update()
    {
        if (_time < 1)
        {
            _time += Time.deltaTime * _cameraSpeed;

            _trailerCamera.position = Vector3.Lerp(_cameraPoints[_actualPoint - 1].position,
                _cameraPoints[_actualPoint].position, _time);
            _trailerCamera.rotation = Quaternion.Lerp(_cameraPoints[_actualPoint - 1].rotation, 
                _cameraPoints[_actualPoint].rotation, _time);
        }
        else
        {
            // The frame that reaches 1 only advances the segment and does no blending. After the
            // last pair it wraps back to the first.
            _time = 0f;
            _actualPoint++;
            if (_actualPoint >= _cameraPoints.Length)
            {
                _actualPoint = 1;
            }
        }
    }
}
