/*
 * Button that plays a GUI sound and pans the camera to the raft's position at the moment of the
 * click.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class AimOnPlayerUI : MonoBehaviour
{
	private Transform _buttonTarget;

	[SerializeField]
	private Button _button;

	private void Start()
	{
		// Drops any runtime listeners first so that a click runs only this handler.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnButtonClick);
		_buttonTarget = RaftMover.instance.transform;
	}

	private void OnButtonClick()
	{
		PlayGUISound();
		CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
	}

	private void PlayGUISound()
	{
		MasterAudio.PlaySound("GUI (1)");
	}
}
