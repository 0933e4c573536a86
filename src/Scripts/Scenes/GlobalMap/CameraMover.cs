/*
 * Drives the global-map camera: one-finger drags pan it over the ground plane, pinching zooms
 * within a band around a resting field of view that it springs back to, tapping an island opens
 * trip information, and it can glide to a requested point. The camera stays at a fixed offset from
 * the ground point it looks at. Ground points are found by subtracting that offset before
 * AreaManager checks or clamps them, and the offset is added back afterwards. Update does nothing
 * until Start has fetched the camera, and it ignores touch input while a glide requested through
 * SetPositionToMove is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class CameraMover : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable so other scripts, such as the island pop-up, can request glides; the last
    /// enabled instance is the one kept.
    /// </summary>
    public static CameraMover Instance;

    Camera _mainCam;
    [SerializeField]
    private Vector3 _camOffset = new Vector3(10, 102.1f, -135);

    Vector2 _prevPosFirstFinger;
    Vector2 _prevPosSecondFinger;
    Vector3 _moveDirection;
    Vector3 _prevMousePos;

    /// <summary>
    /// Used as a per-second fraction in the lerp and MoveTowards steps rather than as units per
    /// second; ChangeCamSpeed replaces it.
    /// </summary>
    float _moveCamSpeed = 1.5f;
    /// <summary>
    /// Multiplies the pinch distance change in pixels to get the change in field of view.
    /// </summary>
    float _scrollSpeed = 0.015f;
    float _returningSpeed = 3f;
    float _pinchDir;
    float _fov;
    /// <summary>
    /// Resting field of view. Zoom is clamped to this value plus or minus _zoomBonus, which gives
    /// 10 to 18 with the defaults, and it drifts back here.
    /// </summary>
    float _currentFov = 14;
    float _prevDistance;
    float _currentDistance;
    /// <summary>
    /// Half-width of the zoom band; FOVPenalty overwrites it, and zero locks the view at
    /// _currentFov.
    /// </summary>
    float _zoomBonus = 4;

    Vector3 _newCamPos;

    bool _canMoveX;
    bool _canMoveY;
    /// <summary>
    /// Written at the end of each TouchMover pass so the next frame can tell whether the finger was
    /// over a UI element.
    /// </summary>
    bool _isPointerOverGameObjectInLastFrame;
    NavMeshHit _closestToHit;


    /// <summary>
    /// True while a glide set by SetPositionToMove is in progress; Update then skips touch
    /// handling.
    /// </summary>
    bool _isMovingToPos;
    public void ChangeScrollSpeed(float value)
    {
        _scrollSpeed = value;
    }
    public void ChangeCamSpeed(float value)
    {
        _moveCamSpeed = value;
    }
    public void FOVPenalty(float value)
    {
        _zoomBonus = value;
    }
    private void OnEnable()
    {
        Instance = this;
    }
    /// <summary>
    /// Waits for the end of the first frame before reading the camera and RaftMover.instance.
    /// _startDragPos is set equal to _newCamPos so that release easing does not start before any
    /// drag.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        _mainCam = Camera.allCameras[0];
        _mainCam.transform.position = RaftMover.instance.transform.position + _camOffset;
        _newCamPos = RaftMover.instance.transform.position + _camOffset;
        _fov = _mainCam.fieldOfView;
        _startDragPos = _mainCam.transform.position;
    }
    void Update()
    {
        if (_mainCam == null) return;

        if (_isMovingToPos)
        {
            MoveToSpecificPosition();
            return;
        }

        TouchMover();
    }

    public void SetPositionToMove(Vector3 position)
    {
        // The argument is the ground point to look at; adding the offset turns it into a camera
        // position.
        _newCamPos = position + _camOffset;
        _isMovingToPos = true;
    }

    void MoveToSpecificPosition()
    {
        // The flag is decided from the distance before this frame's step, so the glide takes one
        // last step after coming within 2 units and then ends.
        _isMovingToPos = Vector3.Distance(_mainCam.transform.position, _newCamPos) > 2;
        // The step is rate times frame time times the remaining distance, so motion eases out:
        // with rate 1.5 and a 0.02 s frame the camera covers 3 percent of the gap, 3 units of 100,
        // and MoveTowards never overshoots.
        _mainCam.transform.position = Vector3.MoveTowards(_mainCam.transform.position, _newCamPos, _moveCamSpeed * Time.deltaTime * Vector3.Distance(_mainCam.transform.position, _newCamPos));
    }
    void MouseMover()
    {
        if (Input.GetMouseButtonUp(0) && _isPointerOverGameObjectInLastFrame == false)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                AreaIsland island = hit.transform.GetComponent<AreaIsland>();
                if (hit.transform.CompareTag("Island") && island != null && island.CanTravel())
                {
                    TravelManager.instance.ShowStartTripInformationCanvas(island.nameKey);
                }
            }
        }
        if (Input.GetMouseButton(0) && AreaManager.instance.CanMoveCam(_mainCam.transform.position - _camOffset))
        {
            if ((Input.mousePosition - _prevMousePos).magnitude > 2 && _isPointerOverGameObjectInLastFrame == false)
            {
                _moveDirection = Input.mousePosition - _prevMousePos;
                _prevMousePos = Input.mousePosition;

                Vector3 lastPos = _mainCam.transform.position;
                float xMove = -_moveDirection.x;
                float yMove = -_moveDirection.y;
                Vector3 newPos = new Vector3(xMove, 0, yMove) + _mainCam.transform.position;

                _newCamPos = newPos;

                _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position, _newCamPos, _moveCamSpeed * 2 * Time.deltaTime);

                _startDrag = true;
            }
        }
        else if (!Input.GetMouseButton(0))
        {
            Vector3 trueNewPos = AreaManager.instance.GetClampedVector3(_newCamPos - _camOffset);
            trueNewPos += _camOffset;

            _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position, trueNewPos, _moveCamSpeed * Time.deltaTime);

            _prevMousePos = Input.mousePosition;
            _startDrag = false;
        }
        _fov = _mainCam.fieldOfView;
        _fov -= Input.GetAxis("Mouse ScrollWheel") * _scrollSpeed * 50f;
        _fov = Mathf.Clamp(_fov, _currentFov - _zoomBonus, _currentFov + _zoomBonus);
        _mainCam.fieldOfView = _fov;

        if (Mathf.Abs(_fov - _currentFov) > 0.1f)
        {
            _fov = Mathf.Lerp(_fov, _currentFov, _returningSpeed * Time.deltaTime);
            _mainCam.fieldOfView = _fov;
        }

        _isPointerOverGameObjectInLastFrame = EventSystem.current.IsPointerOverGameObject();
    }

    Vector3 _startDragPos;
    bool _startDrag;
    void TouchMover()
    {
        // While any SimpleUI window is open, no panning, tapping, zooming or zoom spring-back
        // happens, and the UI-pointer flag keeps its old value.
        if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.IsActiveAny()) return;

        if (Input.touchCount == 1 && AreaManager.instance.CanMoveCam(_mainCam.transform.position - _camOffset))
        {
            // This return skips the flag update at the end of the method, so a single touch that
            // began on UI cannot pan or tap until it lifts.
            if (_isPointerOverGameObjectInLastFrame)
            {
                return;
            }

            // Movements of 5 pixels or less in a frame count toward a tap, not a drag.
            if (Input.GetTouch(0).deltaPosition.magnitude > 5)
            {
                _startDrag = true;
                // Screen deltas are negated and mapped to world x and z, so the map follows the
                // finger; one pixel of delta is one world unit of target offset.
                float xMove = -Input.GetTouch(0).deltaPosition.x;
                float yMove = -Input.GetTouch(0).deltaPosition.y;
                Vector3 newPos = new Vector3(xMove, 0, yMove) + _mainCam.transform.position;

                _newCamPos = newPos;

                // Each frame only rate times frame time of that offset is applied, and it is not
                // clamped: a 20-pixel swipe at rate 1.5 and 60 fps moves the camera about 0.5
                // units.
                _mainCam.transform.position = Vector3.LerpUnclamped(_mainCam.transform.position, newPos, _moveCamSpeed * Time.deltaTime);
            }
            else
            {
                // A tap is a touch that ends without any frame passing the drag threshold;
                // _startDrag is cleared only in a frame with no touches, which comes after the
                // Ended frame.
                if (Input.GetTouch(0).phase == TouchPhase.Ended && !_startDrag)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {

                        AreaIsland island = hit.transform.GetComponent<AreaIsland>();
                        if (hit.transform.CompareTag("Island") && island != null && island.CanTravel())
                        {
                            TravelManager.instance.ShowStartTripInformationCanvas(island.nameKey);
                        }
                    }
                }
            }
        }
        else if(Vector3.Distance(_startDragPos, _newCamPos) > 10 && Input.touchCount == 0)
        {
            Vector3 trueNewPos = AreaManager.instance.GetClampedVector3(_newCamPos - _camOffset);
            trueNewPos += _camOffset;

            _mainCam.transform.position = Vector3.Lerp(_mainCam.transform.position, trueNewPos, _moveCamSpeed * Time.deltaTime);

            _startDragPos = _mainCam.transform.position;

            _startDrag = false;
        }


        // Clears the drag mark once every finger is up, so the next touch can count as a tap.
        if(Input.touchCount == 0)
        {
            _startDrag = false;
        }
       

        // Pinch zoom: each finger's previous position is rebuilt as its current position minus its
        // delta.
        if (Input.touchCount >= 2 && !EventSystem.current.IsPointerOverGameObject(0))
        {
            _prevPosFirstFinger = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
            _prevPosSecondFinger = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;

            _prevDistance = (_prevPosFirstFinger - _prevPosSecondFinger).magnitude;
            _currentDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;

            // Positive when the fingers close, which widens the view and zooms out. For example, a
            // distance change from 300 to 320 gives -20, and -20 times 0.015 lowers the field of
            // view by 0.3.
            _pinchDir = _prevDistance - _currentDistance;

            _fov = _mainCam.fieldOfView;
            _fov += _scrollSpeed * _pinchDir;
            _fov = Mathf.Clamp(_fov, _currentFov - _zoomBonus, _currentFov + _zoomBonus);
            _mainCam.fieldOfView = _fov;
        }

        // Pulls the view back toward the resting value every frame, even during a pinch, so a zoom
        // lasts only while the fingers keep moving; the 0.1 margin avoids endless tiny lerps.
        if (Mathf.Abs(_fov - _currentFov) > 0.1f)
        {
            _fov = Mathf.Lerp(_fov, _currentFov, _returningSpeed * Time.deltaTime);
            _mainCam.fieldOfView = _fov;
        }

        _isPointerOverGameObjectInLastFrame = EventSystem.current.IsPointerOverGameObject();
    }


}
