/*
 * Tutorial step in which the player empties the opened chest. Enter shows a hint and locks
 * movement. Execute checks the inventory view on each call. If the view is closed, the step falls
 * back to OpenContainer. Otherwise it keeps a modal blocker with a hole over the Take All button
 * and advances to CloseContainer once the other inventory's storage is empty. Exit hides the hint
 * and blocker and unlocks movement.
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

	public class GetItemsFromContainerStep : FSMState<TutorialManager, TutorialStep>
	{
		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.GetItemsFromContainer; } }

		public override void Enter ()
		{
			_entity.GetTutMessageManager().Show (GameLocalization.Localize("tutorial_get_chest_items"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			PlayerInput.IsLockMove = true;
		}

		public override void Execute ()
		{
			InventoryView view = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView> ();
			// Closing the inventory before it is emptied sends the player back to the step that
			// opens the chest.
			if (!view.gameObject.activeInHierarchy) {
				_entity.ChangeStep (TutorialStep.OpenContainer);
				return;
			}
			// The hole is re-activated from the button's current rect on every call, so it follows
			// the button if the layout changes.
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(view.GetTakeAllBtnRect(), 1f);
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<SimpleUI.ModalBlockerUI>();
			// The chest counts as done only when the storage at the view's other-inventory index
			// has no items left.
			if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(view.GetOtherInventoryIndex()))
				_entity.ChangeStep (TutorialStep.CloseContainer);
		}

		public override void Exit ()
		{
			_entity.GetTutMessageManager ().Hide ();
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<SimpleUI.ModalBlockerUI>();
			PlayerInput.IsLockMove = false;
		}
		#endregion
	}
}
