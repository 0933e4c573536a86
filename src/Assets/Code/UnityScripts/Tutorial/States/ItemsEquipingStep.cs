/*
 * Tutorial step in which the player equips a weapon from the inventory. Enter opens the inventory
 * with the player doll, plays an equipping hint animation, shows a message and locks movement.
 * Execute returns to OpenInvetory if the view is closed, and moves to CloseInventory once the
 * weapon slot is filled. While waiting, it replays the hint animation after five seconds with no
 * input.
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

	public class ItemsEquipingStep : FSMState<TutorialManager, TutorialStep>
	{
		/// <summary>
		/// Seconds without any touch or held key. Reset whenever there is input and after each
		/// replay of the animation.
		/// </summary>
		private float IdleTime = 0f;

		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.ItemsEquiping; } }

		public override void Enter ()
		{
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ().ShowWtihPlayerDoll ();
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ().PlayEquipingAnim ();
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_inventory_equip"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			PlayerInput.IsLockMove = true;
		}

		public override void Execute ()
		{
			// If the inventory was closed, go back to the step that asks the player to open it.
			if (!SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ().gameObject.activeInHierarchy) {
				_entity.ChangeStep (TutorialStep.OpenInvetory);
				return;
			}
			EquipmentModuleState equipState = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule> ().GetInfo ();
			// Any non-empty weapon slot completes the step, whatever the item is.
			if (!equipState.GetEquip (EquipType.weapon).IsEmpty ())
				_entity.ChangeStep (TutorialStep.CloseInventory);
			// Any touch or key stops the animation and restarts the count. For example, with
			// deltaTime 0.02, 250 quiet calls reach 5 seconds and the animation plays again.
			if (UnityEngine.Input.touchCount == 0 && !UnityEngine.Input.anyKey) {
				IdleTime += Time.deltaTime;
			} else {
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SimpleUI.Inventory.InventoryView>().StopPlayingEquipingAnim();
				IdleTime = 0f;
			}
			if (IdleTime >= 5f) {
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SimpleUI.Inventory.InventoryView>().PlayEquipingAnim();
				IdleTime = 0f;
			}
		}

		public override void Exit ()
		{
			// Cleared so that a later return to this step starts counting idle time from zero.
			IdleTime = 0f;
			_entity.GetTutMessageManager ().Hide ();
			PlayerInput.IsLockMove = false;
		}
		#endregion
	}
}
