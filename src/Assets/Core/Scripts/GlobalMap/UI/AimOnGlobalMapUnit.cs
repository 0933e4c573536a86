/*
 * Map button that, once Init has given it a target, asks the camera mover on click to pan to that
 * target's position at the moment of the click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AimOnGlobalMapUnit : MonoBehaviour
{
	private Transform _buttonTarget;

	[SerializeField]
	private Button _button;

	private void Awake()
	{
		_button.onClick.AddListener(OnButtonClick);
	}

	public void Init(Transform target)
	{
		_buttonTarget = target;
	}

	private void OnButtonClick()
	{
		CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
	}
}
