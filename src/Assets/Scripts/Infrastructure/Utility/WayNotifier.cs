/*
 * Finds a NavMesh path between two points and animates it on a LineRenderer as a growing trail
 * with a scrolling texture, then fades it out and either replays it or destroys the object.
 * ShowWay snaps both points onto the NavMesh, computes the path and starts the MoveArrow
 * coroutine, which extends the line vertex by vertex along the corners over roughly the given
 * time. Update runs separately on every frame the line has points. It scrolls the material offset,
 * and once the elapsed time passes the stored fill time it lowers the alphaFade shader value until
 * RepeatWay restarts the fill or the object is destroyed. The path, the timers and the material
 * are shared by these three.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class WayNotifier : MonoBehaviour
{
    [SerializeField] private LineRenderer _trailRenderer;

    /// <summary>
    /// Taken from the renderer's materials array, which gives a per-renderer copy, so alphaFade and
    /// offset changes affect only this line.
    /// </summary>
    private Material _routeMaterial;
    private NavMeshPath _path;
    /// <summary>
    /// Fill duration kept from ShowWay so RepeatWay replays with the same timing; it is also the
    /// delay before fading starts.
    /// </summary>
    private float _fadeTimer;
    private float _currentTimer;
    private float _overralDistance;
    private NavMeshHit _hitStart;
    private NavMeshHit _hitEnd;
    private bool _isLooping = true;

    /// <summary>
    /// Inspector test hook: shows a route between two fixed points with a 3 second fill and a 10
    /// unit snap radius.
    /// </summary>
    [ContextMenu("ShowRoute")]
    private void ShowRoute()
    {
        ShowWay(new Vector3(10, 0, 10), new Vector3(-10, 0, -10), 3f, 10f);
    }

    private void Start()
    {
        _routeMaterial = _trailRenderer.materials[0];
    }

    public void ShowWay(Vector3 positionStart, Vector3 positionEnd, float timer, float samplePositionMaxDistance,
        bool loop = true)
    {
        // Stops any fill still running, so an old coroutine cannot keep writing into the new line.
        this.StopAllCoroutines();
        _path = new NavMeshPath();

        NavMesh.SamplePosition(positionStart, out _hitStart, samplePositionMaxDistance, NavMesh.AllAreas);
        NavMesh.SamplePosition(positionEnd, out _hitEnd, samplePositionMaxDistance, NavMesh.AllAreas);

        // Abandons the request if either snapped point has an infinite magnitude; the line already
        // drawn is left as it was.
        if (!ValidatePositon(_hitStart.position) || !ValidatePositon(_hitEnd.position))
        {
            return;
        }

        NavMesh.CalculatePath(_hitStart.position, _hitEnd.position, NavMesh.AllAreas, _path);
        Debug.Log(_path.status);
        _isLooping = loop;

        if (_path.corners.Length == 0) return;

        // Read again here because ShowWay can run before Start has cached the material.
        _routeMaterial = _trailRenderer.materials[0];
        _routeMaterial.SetFloat("alphaFade", 1f);

        _fadeTimer = timer;
        _currentTimer = 0f;
        StartCoroutine(MoveArrow(timer));
    }

    private bool ValidatePositon(Vector3 pos)
    {
        return !float.IsInfinity(pos.magnitude);
    }

    private void RepeatWay()
    {
        _routeMaterial.SetFloat("alphaFade", 1f);
        _currentTimer = 0f;
        StartCoroutine(MoveArrow(_fadeTimer));
    }

    void Update()
    {
        if (_trailRenderer.positionCount == 0) return;

        _currentTimer += Time.deltaTime;
        // Scrolls the texture left by one unit per second and wraps at -1, so the offset stays
        // between -1 and 0.
        _routeMaterial.mainTextureOffset += new Vector2(-Time.deltaTime, 0f);

        if (_routeMaterial.mainTextureOffset.x <= -1)
        {
            _routeMaterial.mainTextureOffset = new Vector2(0f, 0f);
        }

        // alphaFade drops by one per second after the fill time, so from 1 it reaches 0.05 in
        // about 0.95 s.
        if (_currentTimer > _fadeTimer)
        {
            _routeMaterial.SetFloat("alphaFade", _routeMaterial.GetFloat("alphaFade") - Time.deltaTime);
            if (_routeMaterial.GetFloat("alphaFade") <= 0.05f)
            {
                if (_isLooping)
                {
                    RepeatWay();
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private IEnumerator MoveArrow(float fillTime)
    {
        // Restarts the line from the first corner, which also clears the previous run when
        // RepeatWay calls this.
        _trailRenderer.positionCount = 1;
        _trailRenderer.SetPosition(0, _path.corners[0]);

        NavMeshHit tempHit = new NavMeshHit();
        bool isCorrectedX = false;
        long positionIndex = 0;
        for (long iter = 0; iter < _path.corners.Length - 1; iter++)
        {

            Vector3 currentSectionPositionPrev = _trailRenderer.GetPosition((int) positionIndex);

            Vector3 currentSectionPositionNext = _path.corners[iter + 1];
            // After a snap the extra vertex was already added, so it is not added again.
            _trailRenderer.positionCount =
                isCorrectedX ? _trailRenderer.positionCount : _trailRenderer.positionCount + 1;
            positionIndex++;
            _trailRenderer.SetPosition((int) positionIndex, currentSectionPositionPrev);
            Vector3 newPointAfterMove = _trailRenderer.GetPosition((int) positionIndex);

            while (Vector3.Distance(newPointAfterMove, currentSectionPositionNext) > 0.01f)
            {
                // Speed is total path length over fillTime: 30 units in 3 s moves 10 units per
                // second, so the whole route fills in about fillTime.
                newPointAfterMove = Vector3.MoveTowards(newPointAfterMove, currentSectionPositionNext,
                    OverralDistance() / fillTime * Time.deltaTime);
                NavMesh.SamplePosition(newPointAfterMove, out tempHit, 10f, NavMesh.AllAreas);
                // If the point is more than 0.05 off the NavMesh height, it is snapped onto it and
                // kept as a new vertex, and iter is stepped back so the same corner is aimed at
                // again from there.
                isCorrectedX = Mathf.Abs(tempHit.position.y - newPointAfterMove.y) > 0.05f;
                if (isCorrectedX)
                {
                    newPointAfterMove = tempHit.position;
                    _trailRenderer.positionCount += 1;
                    iter--;
                }

                _trailRenderer.SetPosition((int) positionIndex, newPointAfterMove);
                if (isCorrectedX)
                    break;
                yield return new WaitForEndOfFrame();
            }
        }

        this.StopAllCoroutines();
    }

    private float OverralDistance()
    {
        // Recomputed on every call as the sum of the corner-to-corner distances.
        _overralDistance = 0f;
        for (int i = 0; i < _path.corners.Length - 1; i++)
        {
            _overralDistance += Vector3.Distance(_path.corners[i], _path.corners[i + 1]);
        }

        return _overralDistance;
    }
}
