/*
 * Clickable icon that follows an island on screen: SetIslandIcon stores the target, camera and
 * sprite and turns on tracking, LateUpdate projects the target's world position plus offset into
 * screen space each frame, and a click plays a sound, opens the trip panel for travelable islands
 * and moves the camera to the island.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnIslandIcon : MonoBehaviour, IIslandIcon
{
	private Transform _buttonTarget;

	private RectTransform _ourTransform;

	private Camera _mainCam;

	private bool _initialized;

	[SerializeField]
	private Vector3 _offset = new Vector3(0f, -10f, 0f);

	private AreaIsland _currentIsland;

	private Sprite _currentSprite;

	[SerializeField]
	private Sprite[] _images;

	private Button _button;

	private Vector3 newPos;

	private Quaternion _lookRotation;

	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnButtonClick);
	}

	public void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null)
	{
		_mainCam = Camera.allCameras[0];
		_ourTransform = GetComponent<RectTransform>();
		_buttonTarget = target;
		// Difficulty is 1-based, so difficulty 1 picks _images[0]; a non-null Image overrides the
		// array.
		_currentSprite = (Image ? Image : _images[difficult - 1]);
		GetComponent<Image>().sprite = _currentSprite;
		_initialized = true;
		_currentIsland = currentIsland;
		// The offset accumulates, so each call adds to the current value.
		_offset += addedOffset;
	}

	private void LateUpdate()
	{
		if (_initialized)
		{
			newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
			_ourTransform.transform.position = newPos;
		}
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

	private void PlayGUISound()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
	}
}
