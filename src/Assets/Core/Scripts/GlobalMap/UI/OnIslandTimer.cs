/*
 * Screen-space timer label that follows an island: Initialize stores the target, camera and island
 * and hands back the text component for the caller to fill, Update reprojects the target's
 * position each frame, and clicks behave like the island icon's.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandTimer : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _text;

	private Transform _buttonTarget;

	private RectTransform _ourTransform;

	private Camera _mainCam;

	[SerializeField]
	private Vector3 _offset = new Vector3(0f, 10f, 0f);

	private AreaIsland _currentIsland;

	private Button _button;

	private void Awake()
	{
		_button = GetComponent<Button>();
		// Adds a Button if the object has none, so the click handler always has one to attach to.
		if (_button == null)
		{
			_button = gameObject.AddComponent<Button>();
		}
		_button.onClick.AddListener(OnButtonClick);
	}

	public TextMeshProUGUI Initialize(Transform target, AreaIsland island, Vector3 addedOffsetPos)
	{
		_buttonTarget = target;
		_ourTransform = GetComponent<RectTransform>();
		_mainCam = Camera.allCameras[0];
		_currentIsland = island;
		// The added offset stacks on the serialized default, which starts 10 units above the
		// target.
		_offset += addedOffsetPos;
		return _text;
	}

	private void Update()
	{
		_ourTransform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
	}

	private void PlayGUISound()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
	}

	private void OnButtonClick()
	{
		PlayGUISound();
		if (_currentIsland != null && _currentIsland.CanTravel())
		{
			TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
		}
		CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
	}
}
