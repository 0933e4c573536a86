/*
 * Moves a raft along a NavMesh route drawn with a LineRenderer, and resumes that movement when the
 * app comes back from pause. CalculateAndShowRoute fills the shared _path that MoveRaft follows,
 * so a route must be calculated before StartMoving. Speed is the path length divided by the travel
 * module's total time. Reaching the last corner ends the trip in the module and clears the line.
 */
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.AI;

public class RaftMover : MonoBehaviour
{
	[SerializeField] private LineRenderer _renderer;
	public static RaftMover instance;

	private Material _routeMaterial;
	private NavMeshPath _path;
	private bool _isMoving;
	private float _overralDistance;
	private IEnumerator _moveRaft;

	/// <summary>
	/// The module is looked up on every access rather than cached.
	/// </summary>
	private RaftTravelModule _travelModule => UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();

	private void Awake() {
		instance = this;
		_path = new NavMeshPath();
	}

	public void SetRaftNearIsland(Vector3 startPos) {
		transform.position = startPos;
	}
	
	public void CalculateAndShowRoute(Vector3 positionStart, Vector3 positionEnd) {
		NavMesh.CalculatePath(positionStart, positionEnd, NavMesh.AllAreas, _path);
		// When no path is found, the line keeps its previous points.
		if(_path.corners.Length == 0) {
			return;
		}
		_renderer.positionCount = _path.corners.Length;
		_renderer.SetPositions(_path.corners);
		// Each point is raised by one unit so the line is drawn above the path.
		for (int i = 0; i < _renderer.positionCount; i++) {
			_renderer.SetPosition(i, _renderer.GetPosition(i) + Vector3.up);
		}
	}

	public void ClearRoute() {
		_renderer.positionCount = 0;
	}

	private void OnApplicationPause(bool isPause) {
		if (isPause) { return; }
		// Goes on only when the app resumes, and only while the module reports travel; if
		// TravelManager.instance is null, the travel check is skipped.
		if (TravelManager.instance != null && !_travelModule.GetIsTravel()) { return; }

		Invoke(nameof(UpdatePos), 0.2f);
	}

	private void UpdatePos() {
		long timeLeft = _travelModule.GetTimeLeft();
		StartMoving(timeLeft, true);
	}

	public void StartMoving(long timeLeft = 0, bool resume = false) {
		// Any running move is stopped first, so only one coroutine drives the raft.
		if (_moveRaft == null) { _moveRaft = MoveRaft(timeLeft, resume); }
		else {
			StopCoroutine(_moveRaft); _moveRaft = MoveRaft(timeLeft, resume);
		}
		StartCoroutine(_moveRaft);
	}

	public IEnumerator MoveRaft(long timeAlreadyTravelled, bool resumeTravel) {
		int n = 0;
		int time = _travelModule.GetTotalTime();

		Debug.Log($"travel time {time} and overral distance {OverralDistance()}");
		
		_routeMaterial = _renderer.materials[0];

		if (resumeTravel) {
			// Example: total time 200 and 50 already travelled give a factor of 0.75; on segments
			// 40, 40 and 20, remainingDistance 75 drops to 35 after the first segment (n = 1). The
			// raft is then placed 35 units along the second segment.
			long overallTravelTimeLeft = time - timeAlreadyTravelled;
			float tt = (float) overallTravelTimeLeft / time;
			float remainingDistance = OverralDistance() * tt;
			
			for (int i = 0; i < _path.corners.Length - 1; i++) {
				if (Vector3.Distance(_path.corners[i], _path.corners[i + 1]) < remainingDistance) {
					remainingDistance -= Vector3.Distance(_path.corners[i], _path.corners[i + 1]);
					n++;
				}
				else {
					break;
				}
			}

			if (n < _path.corners.Length - 1) {
				transform.position = _path.corners[n];
				transform.LookAt(_path.corners[n + 1]);
				transform.position += transform.forward * remainingDistance;
			}
		}
		
		// The loop starts at n, so a resumed trip skips the segments already covered.
		for (int i = n; i < _path.corners.Length - 1; ++i) {
			while (Vector3.Distance(transform.position, _path.corners[i + 1]) > 0.01f) {
				Quaternion lastRotation = transform.rotation;
				transform.LookAt(_path.corners[i + 1]);
				// Lerping from the previous rotation with deltaTime * 10 turns the raft smoothly
				// instead of snapping it toward the next corner.
				transform.rotation = Quaternion.Lerp(lastRotation, transform.rotation, Time.deltaTime * 10f);
				

				transform.position = Vector3.MoveTowards(transform.position,
					_path.corners[i + 1],
					OverralDistance() / _travelModule.GetTotalTime() * Time.deltaTime);

				// Scrolls the route texture a little each frame and wraps it back to zero at -1.
				_routeMaterial.mainTextureOffset += new Vector2(-0.0005f, 0);
				if (_routeMaterial.mainTextureOffset.x <= -1) {
					_routeMaterial.mainTextureOffset = new Vector2(0, 0);
				}
				yield return new WaitForEndOfFrame();
			}
		}

		OnPathEnd();
		StopAllCoroutines();
		yield return null;
	}

	public void OnPathEnd() {
		_travelModule.EndTravel();
		_renderer.positionCount = 0;
	}

	/// <summary>
	/// The path length is summed again on each call, including once per frame while the raft moves.
	/// </summary>
	private float OverralDistance() {
		_overralDistance = 0;
		for (int i = 0; i < _path.corners.Length - 1; i++) {
			_overralDistance += Vector3.Distance(_path.corners[i], _path.corners[i + 1]);
		}

		return _overralDistance;
	}
}
