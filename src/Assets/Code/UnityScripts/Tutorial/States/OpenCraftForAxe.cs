/*
 * Tutorial step that asks the player to open crafting to make an axe. Enter disables the unrelated
 * buttons, keeping Inventory, Craft and Interaction usable, highlights Craft and shows a hint.
 * Execute switches to CraftAxe once a CraftView exists and is active. Exit removes any gesture,
 * restores the buttons, clears the highlight and hides the hint.
 */
namespace Tutorial
{
	using ConcreteSharedLogic.Modules;
	using ConcreteSharedLogic.src;
	using Core.Character.InputSpace;
	using CraftView = SimpleUI.Craft.CraftView;
	using FSM;
	using InventoryView = SimpleUI.Inventory.InventoryView;
	using SharedLogic.ConcreteSharedLogic.src.Modules;
	using System;
	using UnityEngine;
	using Object = UnityEngine.Object;

	public class OpenCraftForAxe : FSMState<TutorialManager, TutorialStep>
	{
		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.OpenCraftForAxe; } }

		public override void Enter ()
		{
			_entity.GetButtonsManager ().DisableButton ("Sneak");
			_entity.GetButtonsManager ().DisableButton ("Auto");
			_entity.GetButtonsManager ().DisableButton ("Shop");
			_entity.GetButtonsManager ().DisableButton ("Aiming");
			_entity.GetButtonsManager ().DisableButton ("Build");
			_entity.GetButtonsManager ().DisableButton ("FastSlot");
			_entity.GetButtonsManager ().DisableButton ("Quest");
			_entity.GetButtonsManager ().DisableButton ("QuestPanel");
			_entity.GetButtonsManager ().DisableButton ("Raft");
			// Craft is highlighted instead of being disabled, because pressing it completes this
			// step.
			_entity.GetButtonsManager ().ActiveButtonOn ("Craft", 1f);
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize("tutorial_open_craft_axe"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
		}

		public override void Execute ()
		{
			// Get is used instead of GetOrCreate, so the view is not created by this check. The
			// first test relies on Unity's object-to-bool conversion being false for a missing
			// view.
			if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView> () && SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView> ().gameObject.activeInHierarchy)
				_entity.ChangeStep (TutorialStep.CraftAxe);
		}

		public override void Exit ()
		{
			_entity.GetGestureManager ().DeleteGesture ();
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetButtonsManager ().ActiveButtonOff ();
			_entity.GetTutMessageManager ().Hide ();
		}
		#endregion
	}
}
