/*
 * Tutorial step that guides the player to the start chest. Enter restricts the buttons, sets the
 * joystick to Constant mode and places a marker two units above the chest. It turns the player to
 * look at the chest for two seconds through a coroutine and spawns a WayNotifier path from the
 * player to the chest. Execute switches to OpenContainer once the player is within 3.5 units. Exit
 * removes the marker, gesture, hint and path object, restores the buttons and stick mode, and
 * clears the look target.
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
	using System.Collections;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class MoveControlToChest : FSMState<TutorialManager, TutorialStep>
	{
		private GameObject _playerObj;
		private Vector3 _chestPos;
		/// <summary>
		/// Arrival radius. It is smaller than the 4-unit radius at which OpenContainer sends the
		/// player back, so a player standing between 3.5 and 4 units does not flip between the two
		/// steps.
		/// </summary>
		private float _targetDistance = 3.5f;
		private GameObject _wayNotifObj;
		private WayNotifier _wayNotif;

		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.MoveControlToChest; } }

		public override void Enter ()
		{
			_entity.GetButtonsManager ().DisableButton ("Sneak");
			_entity.GetButtonsManager ().DisableButton ("Auto");
			_entity.GetButtonsManager ().DisableButton ("Inventory");
			_entity.GetButtonsManager ().DisableButton ("Craft");
			_entity.GetButtonsManager ().DisableButton ("Shop");
			_entity.GetButtonsManager ().DisableButton ("Aiming");
			_entity.GetButtonsManager ().DisableButton ("Build");
			_entity.GetButtonsManager ().DisableButton ("FastSlot");
			_entity.GetButtonsManager ().DisableButton ("Quest");
			_entity.GetButtonsManager ().DisableButton ("QuestPanel");
			_entity.GetButtonsManager ().DisableButton ("Interaction");
			_entity.GetButtonsManager ().DisableButton ("Raft");
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", true);
			CustomJoyStick stick = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetComponentInChildren<CustomJoyStick> ();
			stick.SetNewType (CustomJoyStick.ChildStickForceSpeedType.Constant);

			_playerObj = GameObject.FindGameObjectWithTag ("Player");
			_chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;
			// The marker is lifted 2 units above the chest position.
			_entity.GetTargetManager().CreateTarget (_chestPos + Vector3.up * 2f, null);
			// The target finder is turned off so it does not override the forced look at the
			// chest. SetNullTarget turns it back on.
			_playerObj.GetComponent<PlayerTargetFinder> ().enabled = false;
			_playerObj.GetComponent<PlayerInput> ().SetLookAtTarget (_entity.GetTargetManager ().GetTargetObj ("StartChest").transform);
			// The coroutine runs on the TutorialManager, so the delay goes on after Enter returns.
			_entity.StartCoroutine (SetNullTarget ());
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_move_to_chest"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			// The WayNotifier prefab is loaded from Resources and instantiated. Exit destroys it.
			_wayNotifObj = Object.Instantiate (Resources.Load<GameObject>("WayNotifier")) as GameObject;
			_wayNotif = _wayNotifObj.GetComponent<WayNotifier> ();
			_wayNotif.ShowWay (_playerObj.transform.position, _chestPos, 3f, 10f, true);
		}

		/// <summary>
		/// Waits 2 seconds, then releases the forced look target and turns the target finder back
		/// on.
		/// </summary>
		private IEnumerator SetNullTarget ()
		{
			yield return new WaitForSeconds (2f);
			_playerObj.GetComponent<PlayerInput> ().SetLookAtTarget (null);
			_playerObj.GetComponent<PlayerTargetFinder> ().enabled = true;
		}

		public override void Execute ()
		{
			Vector3 playerPos = _playerObj.transform.position;
			float dist = Vector3.Distance (playerPos, _chestPos);
			if (dist < _targetDistance)
				_entity.ChangeStep (TutorialStep.OpenContainer);
		}

		public override void Exit ()
		{
			_entity.GetGestureManager ().DeleteGesture ();
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetTargetManager ().DeleteAllTargets ();
			_entity.GetTutMessageManager ().Hide ();
			CustomJoyStick stick = _entity.GetButtonsManager ().GetButtonObj ("Joystick").transform.GetComponentInChildren<CustomJoyStick> ();
			stick.SetNewType (CustomJoyStick.ChildStickForceSpeedType.Regulated);
			// Exit repeats the release, so the look target and target finder are restored even if
			// the step ends before the coroutine's two seconds pass.
			_playerObj.GetComponent<PlayerInput> ().SetLookAtTarget (null);
			_playerObj.GetComponent<PlayerTargetFinder> ().enabled = true;
			Object.Destroy (_wayNotifObj);
		}
		#endregion
	}
}
