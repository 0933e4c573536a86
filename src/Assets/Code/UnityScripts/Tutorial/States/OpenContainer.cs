/*
 * Tutorial step that asks the player to open the chest. Enter disables most buttons while leaving
 * Interaction and the joystick alone, shows a hint and locks movement. Execute highlights the
 * Interaction button while any interaction is selected. It returns to MoveControlToChest if the
 * player is more than 4 units from the chest, and moves to GetItemsFromContainer once the
 * inventory view is active. Exit clears the highlight, restores the buttons, hides the hint and
 * unlocks movement.
 */
namespace Tutorial
{
	using ConcreteSharedLogic.Modules;
	using ConcreteSharedLogic.src;
	using Core.Character.InputSpace;
	using Core.Interactions;
	using FSM;
	using InventoryView = SimpleUI.Inventory.InventoryView;
	using SharedLogic.ConcreteSharedLogic.src.Modules;
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class OpenContainer : FSMState<TutorialManager, TutorialStep>
	{
		private GameObject _playerObj;
		/// <summary>
		/// Leave radius. It is larger than MoveControlToChest's 3.5-unit arrival radius, so the two
		/// steps do not alternate near the boundary.
		/// </summary>
		private float _targetDistance = 4f;
		
		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.OpenContainer; } }

		public override void Enter ()
		{
			_playerObj = GameObject.FindGameObjectWithTag ("Player");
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
			_entity.GetButtonsManager ().DisableButton ("Raft");
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_chest_open"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			PlayerInput.IsLockMove = true;
		}

		public override void Execute ()
		{
			Vector3 playerPos = _playerObj.transform.position;
			Vector3 chestPos = _entity.GetTargetManager ().GetTargetObj ("StartChest").transform.position;
			float dist = Vector3.Distance (playerPos, chestPos);
			// The highlight follows AbstractInteraction.CurrentSelected on every call and is
			// switched off as soon as nothing is selected.
			if (AbstractInteraction.CurrentSelected != null) {
				_entity.GetButtonsManager ().ActiveButtonOn ("Interaction", 0.67f);
			} else {
				_entity.GetButtonsManager ().ActiveButtonOff ();
			}
			// The distance check runs before the inventory check, so walking away wins even if the
			// inventory happens to be open.
			if (dist > _targetDistance) {
				_entity.ChangeStep (TutorialStep.MoveControlToChest);
				return;
			}
			// An open inventory view is taken as proof that the chest was opened.
			if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ().gameObject.activeInHierarchy) {
				_entity.ChangeStep (TutorialStep.GetItemsFromContainer);
			}
		}

		public override void Exit ()
		{
			_entity.GetButtonsManager ().ActiveButtonOff ();
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetTutMessageManager ().Hide ();
			PlayerInput.IsLockMove = false;
		}
		#endregion
	}
}
