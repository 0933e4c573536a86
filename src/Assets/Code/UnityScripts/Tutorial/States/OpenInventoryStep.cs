/*
 * Tutorial step that asks the player to open the inventory. Enter disables the other buttons and
 * the touchpad, hides the joystick, highlights the Inventory button, shows a hint and locks
 * movement. Execute moves to ItemsEquiping only when the inventory view is active and its context
 * is PlayerDoll. Exit shows the joystick again, restores the buttons, hides the hint and unlocks
 * movement.
 */
namespace Tutorial
{
	using ConcreteSharedLogic.Modules;
	using ConcreteSharedLogic.src;
	using Core.Character.InputSpace;
	using FSM;
	using InventoryView = SimpleUI.Inventory.InventoryView;
	using SharedLogic.ConcreteSharedLogic.src.Modules;
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class OpenInventoryStep : FSMState<TutorialManager, TutorialStep>
	{
		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.OpenInvetory; } }

		public override void Enter ()
		{
			_entity.GetButtonsManager ().DisableButton ("Sneak");
			_entity.GetButtonsManager ().DisableButton ("Auto");
			_entity.GetButtonsManager ().DisableButton ("Craft");
			_entity.GetButtonsManager ().DisableButton ("Shop");
			_entity.GetButtonsManager ().DisableButton ("Aiming");
			_entity.GetButtonsManager ().DisableButton ("Build");
			_entity.GetButtonsManager ().DisableButton ("FastSlot");
			_entity.GetButtonsManager ().DisableButton ("Quest");
			_entity.GetButtonsManager ().DisableButton ("QuestPanel");
			_entity.GetButtonsManager ().DisableButton ("Raft");
			// With the joystick hidden and the touchpad disabled, the Inventory button is the only
			// obvious input left.
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", false);
			_entity.GetButtonsManager ().DisableButton ("Touchpad");
			_entity.GetButtonsManager ().ActiveButtonOn ("Inventory", 1f);
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_inventory_open"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			PlayerInput.IsLockMove = true;
		}

		public override void Execute ()
		{
			// Opening the inventory in any context other than PlayerDoll, such as through a
			// container, does not advance the step.
			if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ().gameObject.activeInHierarchy && SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<InventoryView> ().CurrentContext == SimpleUI.Inventory.InventoryViewContext.PlayerDoll) {
				_entity.ChangeStep (TutorialStep.ItemsEquiping);
			}
		}

		public override void Exit ()
		{
			// The joystick is shown again here because Enter hid it with SetActiveOfButton and not
			// with DisableButton.
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", true);
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetTutMessageManager ().Hide ();
			PlayerInput.IsLockMove = false;
		}
		#endregion
	}
}
