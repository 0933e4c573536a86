/*
 * Tutorial step that teaches walking with the joystick. Enter disables the other buttons, shows
 * the joystick in Constant mode, finds the player and the chest target, works out where the move
 * gesture goes and shows the move highlight. Execute re-shows the hint and accumulates stick input
 * over time. When that total passes one unit it switches to MoveControlToChest. The move gesture
 * is shown only while the stick is close to idle. Exit removes the highlight, gesture, targets and
 * hint and returns the joystick to Regulated mode.
 */
namespace Tutorial
{
	using ConcreteSharedLogic.Modules;
	using ConcreteSharedLogic.src;
	using Core.Character.InputSpace;
	using CustomInput;
	using FSM;
	using InventoryView = SimpleUI.Inventory.InventoryView;
	using SharedLogic.ConcreteSharedLogic.src.Modules;
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	[Serializable]
	public class MoveControl : FSMState<TutorialManager, TutorialStep>
	{
		/// <summary>
		/// Accumulated (|Vertical| + |Horizontal|) times Time.deltaTime, compared against
		/// _changeTargetTime.
		/// </summary>
		private float _changeTargetTempTime;
		/// <summary>
		/// With both axes summing to 1 and deltaTime 0.02, each call adds 0.02, so the threshold of
		/// 1 is passed after roughly 50 calls.
		/// </summary>
		private float _changeTargetTime = 1f;
		private GameObject _playerObj;
		private Core.Interactions.InteractionDetector _playerInteractionDetector;
		private bool _isPlayerCatchChest;
		private Vector3 _gesturePos;
		private Vector3 _chestPos;

		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.MoveControl; } }

		public override void Enter ()
		{
			_entity.GetButtonsManager ().DisableButton ("Sneak");
			_entity.GetButtonsManager ().DisableButton ("Auto");
			_entity.GetButtonsManager ().DisableButton ("Inventory");
			_entity.GetButtonsManager ().DisableButton ("Craft");
			_entity.GetButtonsManager ().DisableButton ("Shop");
			_entity.GetButtonsManager ().DisableButton ("Aiming");
			_entity.GetButtonsManager ().DisableButton ("Interaction");
			_entity.GetButtonsManager ().DisableButton ("Build");
			_entity.GetButtonsManager ().DisableButton ("FastSlot");
			_entity.GetButtonsManager ().DisableButton ("Quest");
			_entity.GetButtonsManager ().DisableButton ("QuestPanel");
			_entity.GetButtonsManager ().DisableButton ("Raft");
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", true);
			CustomJoyStick stick = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetComponentInChildren<CustomJoyStick> ();
			// The joystick uses the Constant force type only during this step; Exit switches it to
			// Regulated.
			stick.SetNewType (CustomJoyStick.ChildStickForceSpeedType.Constant);

			_playerObj = GameObject.FindGameObjectWithTag ("Player");
			// The gesture position adds the joystick's first child's local position to that
			// child's own first child's local position, which gives the stick knob's offset within
			// the joystick.
			Vector3 centrPos = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetChild (0).localPosition;
			Vector3 posRelatevly = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetChild (0).GetChild (0).localPosition;
			_gesturePos = centrPos + posRelatevly;
			// The chest position is cached once, from the target named StartChest.
			_chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView> ().TutorMoveHole.gameObject.SetActive (true);
		}

		public override void Execute ()
		{
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_move"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			Vector3 playerPos = _playerObj.transform.position;
			float dist = Vector3.Distance (playerPos, _chestPos);

			bool gestureIsOnSceen = _entity.GetGestureManager ().IsGestureOnScene ();
			float vertAxisValue = Mathf.Abs (CustomAxis.AllAxis ["Vertical"].GetAxisValue ());
			float horAxisValue = Mathf.Abs (CustomAxis.AllAxis ["Horizontal"].GetAxisValue ());
			// Total stick deflection above 0.2 counts as deliberate movement. For example, 0.1 +
			// 0.05 = 0.15 is treated as idle.
			bool isSelectedMoving = (vertAxisValue + horAxisValue) > 0.2f;

			// Input below 0.2 still adds to the timer; it only decides whether the gesture is
			// shown.
			_changeTargetTempTime += Time.deltaTime * (vertAxisValue + horAxisValue);
			if (_changeTargetTempTime > _changeTargetTime)
				_entity.ChangeStep (TutorialStep.MoveControlToChest);

			// Create the gesture only if none is on screen, so it is not duplicated on each call
			// while the stick is idle.
			if (!isSelectedMoving) {
				if (!gestureIsOnSceen)
					_entity.GetGestureManager ().CreateGesture (GestureManager.GestureType.Move, _gesturePos);
			} else {
				_entity.GetGestureManager ().DeleteGesture ();
			}
		}

		public override void Exit ()
		{
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView> ().TutorMoveHole.gameObject.SetActive (false);
			_entity.GetGestureManager ().DeleteGesture ();
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetTargetManager ().DeleteAllTargets ();
			_entity.GetTutMessageManager ().Hide ();
			CustomJoyStick stick = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetComponentInChildren<CustomJoyStick> ();
			// Restores the Regulated stick type that Enter replaced.
			stick.SetNewType (CustomJoyStick.ChildStickForceSpeedType.Regulated);
		}
		#endregion
	}
}
