/*
 * Tutorial step that teaches looking around. Enter marks the starting quest as seen and untracked,
 * disables most HUD buttons, hides the joystick, locks movement and shows a swipe gesture, a
 * localized hint and the eye highlight. Execute adds up look-axis input weighted by Time.deltaTime
 * and switches to the MoveControl step once the total passes a threshold. Exit removes the
 * gesture, hint and highlight, restores the buttons and the joystick, and unlocks movement.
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
	public class EyeControl : FSMState<TutorialManager, TutorialStep>
	{
		/// <summary>
		/// Running total of |Mouse X| and |Mouse Y| times Time.deltaTime, carried across Execute
		/// calls while this step is active.
		/// </summary>
		private float _tempSumOfMovement;
		/// <summary>
		/// Amount of look input needed to advance. For example, with |Mouse X| = 1, Mouse Y = 0 and
		/// deltaTime 0.02, each call adds 0.02, so the 32nd call reaches 0.64 and passes 0.635.
		/// </summary>
		private float _neededSumOfMovement = 0.635f;

		#region FSMState implementation
		public override TutorialStep StateID { get { return TutorialStep.EyeСontrol; } }

		public override void Enter ()
		{
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule> ().SetQuestState (QuestModule.QuestParameterType.IsSeen, "start_quest", true);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule> ().SetQuestState (QuestModule.QuestParameterType.IsTracked, "start_quest", false);
			_entity.GetButtonsManager ().DisableButton ("Sneak");
			_entity.GetButtonsManager ().DisableButton ("Auto");
			_entity.GetButtonsManager ().DisableButton ("Inventory");
			_entity.GetButtonsManager ().DisableButton ("Craft");
			_entity.GetButtonsManager ().DisableButton ("Shop");
			_entity.GetButtonsManager ().DisableButton ("Aiming");
			_entity.GetButtonsManager ().DisableButton ("Build");
			_entity.GetButtonsManager ().DisableButton ("FastSlot");
			_entity.GetButtonsManager ().DisableButton ("Quest");
			_entity.GetButtonsManager ().DisableButton ("Interaction");
			_entity.GetButtonsManager ().DisableButton ("QuestPanel");
			_entity.GetButtonsManager ().DisableButton ("Raft");
			// The joystick is hidden rather than disabled, so looking is the only input left; Exit
			// shows it again.
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", false);

			// The swipe gesture is anchored at a quarter of the screen width with y = 0, for
			// example x = 480 on a 1920-pixel-wide screen.
			_entity.GetGestureManager ().CreateGesture (GestureManager.GestureType.Swipe, new Vector2 (Screen.width * 0.25f, 0));

			_entity.GetTutMessageManager ().Show (GameLocalization.Localize ("tutorial_look"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			PlayerInput.IsLockMove = true;
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView> ().TutorEyeHole.gameObject.SetActive (true);
		}

		public override void Execute ()
		{
			// The hint is re-shown on every Execute call, not only once in Enter.
			_entity.GetTutMessageManager ().Show (GameLocalization.Localize ("tutorial_look"), new UnityEngine.Vector3 (Screen.width * 0.5f, Screen.height * 0.7f, 0));
			// Absolute values make movement in either direction count toward the total, so
			// opposite swipes do not cancel each other.
			_tempSumOfMovement += Mathf.Abs (CustomAxis.AllAxis ["Mouse X"].GetAxisValue ()) * Time.deltaTime;
			_tempSumOfMovement += Mathf.Abs (CustomAxis.AllAxis ["Mouse Y"].GetAxisValue ()) * Time.deltaTime;
			if (_tempSumOfMovement > _neededSumOfMovement)
				_entity.ChangeStep (TutorialStep.MoveControl);
		}

		public override void Exit ()
		{
			// Exit reverses what Enter set up. IsLockMove is cleared last, after the UI has been
			// restored.
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView> ().TutorEyeHole.gameObject.SetActive (false);
			_entity.GetGestureManager ().DeleteGesture ();
			_entity.GetButtonsManager ().SetToStartingStateAllButtons ();
			_entity.GetTutMessageManager ().Hide ();
			_entity.GetButtonsManager ().SetActiveOfButton ("Joystick", true);
			PlayerInput.IsLockMove = false;
		}
		#endregion
	}
}
