/*
 * Keeps this UI element over the raft on screen and, during a trip, places above it a timer
 * showing the time left as minutes and seconds.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnPlayerBoatUI : MonoBehaviour
{
	private Transform _buttonTarget;

	private RectTransform _ourTransform;

	private Camera _mainCam;

	[SerializeField]
	private TextMeshProUGUI _timerText;

	[SerializeField]
	private Vector3 _buttonOffset = new Vector3(0f, 5f, 0f);

	[SerializeField]
	private Vector3 _timerOffset = new Vector3(0f, 3f, 0f);

	private RaftTravelModule _travelModule;

	private Vector3 newPos;

	private Quaternion _lookRotation;

	private void Start()
	{
		_mainCam = Camera.allCameras[0];
		_ourTransform = GetComponent<RectTransform>();
		_buttonTarget = RaftMover.instance.transform;
		_travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
	}

	private void LateUpdate()
	{
		newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _buttonOffset);
		_ourTransform.position = newPos;
		if (_travelModule.GetIsTravel())
		{
			long num = _travelModule.GetTimeLeft();
			// Pads each part by hand, e.g. 125 left gives 02:05; minutes are not wrapped, so 3725
			// shows 62:05.
			string text = ((num / 60 >= 10) ? string.Empty : "0");
			string text2 = ((num % 60 >= 10) ? string.Empty : "0");
			_timerText.text = string.Format("{0}{1}:{2}{3}", text, num / 60, text2, num % 60);
			_timerText.transform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _timerOffset);
		}
		else
		{
			// Outside a trip the label is cleared but left at its last position.
			_timerText.text = string.Empty;
		}
	}
}
