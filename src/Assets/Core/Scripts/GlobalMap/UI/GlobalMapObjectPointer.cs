/*
 * Edge-of-screen pointer for a tracked map object. Get instantiates it under the map UI, and
 * SetPointer supplies the target, icon and offset. Every LateUpdate after that projects the target
 * into screen space. When the point falls outside the screen rectangle inset by the two offsets,
 * the pointer is shown, clamped into that rectangle and turned toward the target from the screen
 * center; inside it, the pointer is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapObjectPointer : MonoBehaviour
{
	private RectTransform _rectTrans;

	private Camera _mainCam;

	private Vector3 _screenCenter = Vector3.zero;

	private Vector3 _newPos;

	[SerializeField]
	private Vector2 _bottomLineOffset;

	[SerializeField]
	private Vector2 _topLineOffset;

	private Vector3 _targetWorldOffset;

	[SerializeField]
	private Image _targetIcon;

	[SerializeField]
	private GameObject _root;

	private Transform _buttonTarget;

	private bool _isInited;

	[SerializeField]
	private AimOnGlobalMapUnit _aimOnComponent;

	/// <summary>
	/// The prefab is loaded from Resources on the first call and shared by every later Get.
	/// </summary>
	private static GameObject _pointerPrefab;

	public static GlobalMapObjectPointer Get()
	{
		if (_pointerPrefab == null)
		{
			_pointerPrefab = (GameObject)Resources.Load("UI/GlobalMapObjectPointer");
		}
		return Object.Instantiate(_pointerPrefab, GlobalMapUI.Instance.GetOnMapUiTransform()).GetComponent<GlobalMapObjectPointer>();
	}

	private void Start()
	{
		_mainCam = Camera.allCameras[0];
		_rectTrans = GetComponent<RectTransform>();
		// The screen center is captured once here and is the origin CalcRotation measures
		// direction from.
		_screenCenter.x = Screen.width / 2;
		_screenCenter.y = Screen.height / 2;
		SetPointerVisible(isVisible: false);
	}

	public void Remove()
	{
		Object.Destroy(base.gameObject);
	}

	public Transform GetTarget()
	{
		return _buttonTarget;
	}

	public void SetPointer(Transform target, Sprite sprite, Vector3 targetWorldOffset)
	{
		_targetWorldOffset = targetWorldOffset;
		_buttonTarget = target;
		_targetIcon.sprite = sprite;
		_aimOnComponent.Init(target);
		_isInited = true;
	}

	private void LateUpdate()
	{
		// Until SetPointer has run there is no target to project, so nothing updates and the root
		// stays hidden from Start.
		if (_isInited)
		{
			UpdatePointer();
		}
	}

	private void SetPointerVisible(bool isVisible)
	{
		_root.SetActive(isVisible);
	}

	private void UpdatePointer()
	{
		_newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _targetWorldOffset);
		bool flag = IsTrackedObjOutOfScreen(_newPos);
		SetPointerVisible(flag);
		if (flag)
		{
			CalcPosition();
			CalcRotation();
		}
	}

	private void CalcPosition()
	{
		// Clamps into the same inset rectangle that IsTrackedObjOutOfScreen tests, e.g. on a
		// 1920-wide screen with a top offset x of 50, x stays at most 1870.
		_newPos.x = Mathf.Clamp(_newPos.x, _bottomLineOffset.x, (float)Screen.width - _topLineOffset.x);
		_newPos.y = Mathf.Clamp(_newPos.y, _bottomLineOffset.y, (float)Screen.height - _topLineOffset.y);
		_rectTrans.position = _newPos;
	}

	private void CalcRotation()
	{
		Vector3 vector = _newPos - _screenCenter;
		// Converts the direction from the center to degrees and adds 90, e.g. a target straight to
		// the right (atan2 of 0) gives 90 degrees about the view axis.
		float num = Mathf.Atan2(vector.y, vector.x) * 57.29578f + 90f;
		base.transform.rotation = Quaternion.AngleAxis(num, Vector3.forward);
		// Counter-rotates the icon so that it keeps its screen orientation while its parent turns.
		_targetIcon.transform.localEulerAngles = -base.transform.localEulerAngles;
	}

	private bool IsTrackedObjOutOfScreen(Vector3 screenPos)
	{
		if (screenPos.x < _bottomLineOffset.x || screenPos.x > (float)Screen.width - _topLineOffset.x)
		{
			return true;
		}
		if (screenPos.y < _bottomLineOffset.y || screenPos.y > (float)Screen.height - _topLineOffset.y)
		{
			return true;
		}
		return false;
	}
}
