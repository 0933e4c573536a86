/*
 * Tutorial state that teaches picking up resources. On entry it locks unrelated buttons, marks
 * every pickup within 50 units of the player and turns the camera toward the nearest one for two
 * seconds. Each frame it spotlights the Interaction button while a pickup is selected and switches
 * the prompt text to match. A pickup hook raises the step counter in the shared TutorialModule,
 * and a counter above zero moves the tutorial on to OpenCraftForAxe. Exit undoes the hook, the
 * markers, the button states and the camera override.
 */
using System.Collections;
using Core.Character.InputSpace;
using Core.Interactions;
using Core.Interactions.Concrete;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using UnityEngine;

namespace Tutorial
{
	public class ResourceCollection : FSMState<TutorialManager, TutorialStep>
	{
		private GameObject _playerObj;
		private InteractionDetector _playerInteractionDetector;
		private bool _isPlayerCatchObject;
		private int _resCount;
		/// <summary>
		/// False during the opening two-second look, so Execute does not override the initial
		/// camera target until SetNullTarget finishes.
		/// </summary>
		private bool _startLookDone;

		public ResourceCollection()
		{
		}



		public override TutorialStep StateID => TutorialStep.ResourceCollection;



		public override void Enter()
		{
			_startLookDone = false;
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

			_playerObj = GameObject.FindGameObjectWithTag("Player");
		
			// Routes each pickup made during this step to PickUp, which increments the step
			// counter checked in Execute.
			PickupInteraction.OnTutorPickup = PickUp;
			float dist = float.PositiveInfinity;
			Transform obj = null;
			foreach (var interaction in AbstractInteraction.Interactions[(int)InteractionType.Default])
			{
				PickupInteraction pickupInteract = interaction.Value as PickupInteraction;
				if (pickupInteract == null)
					continue;

				var sqr_dist = Vector3.SqrMagnitude(pickupInteract.transform.position - _playerObj.transform.position);
				// Compares squared distance with 50 squared, which keeps only pickups within 50
				// units and avoids a square root.
				if (sqr_dist < 50 * 50)
				{
					_entity.GetTargetManager().CreateTarget(pickupInteract.transform.position + Vector3.up * 1.5f, pickupInteract.transform);
					// Tracks the closest pickup in range; obj stays null when none is in range,
					// and the look target is then null.
					if (sqr_dist < dist)
					{
						dist = sqr_dist;
						obj = pickupInteract.transform;
					}
				}
			}
			// The automatic target finder is switched off while the tutorial drives where the
			// player looks, and Exit switches it back on.
			_playerObj.GetComponent<PlayerTargetFinder>()
					  .enabled = false;
			_playerObj.GetComponent<PlayerInput>().SetLookAtTarget( obj);
			// The coroutine runs on the manager, which owns coroutine scheduling for this state.
			_entity.StartCoroutine(SetNullTarget());
		}


		private IEnumerator SetNullTarget()
		{
			// After two seconds the camera is released and Execute may start steering the look
			// toward the selected pickup.
			yield return new WaitForSeconds(2); 
			_playerObj.GetComponent<PlayerInput>()
					  .SetLookAtTarget(null);

			_startLookDone = true;
		}



		public override void Execute()
		{
			if (AbstractInteraction.CurrentSelected != null && AbstractInteraction.CurrentSelected is PickupInteraction)
			{
				_entity.GetButtonsManager().ActiveButtonOn("Interaction");
                if ( _startLookDone)
					_playerObj.GetComponent<PlayerInput>()
							  .SetLookAtTarget(AbstractInteraction.CurrentSelected.transform);
				_entity.GetTutMessageManager().Show(
					GameLocalization.Localize("tutorial_collect_objects_use"),
					new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
			}
			else
			{
                if ( _startLookDone)
					_playerObj.GetComponent<PlayerInput>().SetLookAtTarget(null);
				_entity.GetTutMessageManager().Show(
					GameLocalization.Localize("tutorial_collect_objects"),
					new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
				
				_entity.GetButtonsManager().ActiveButtonOff();
			}

			var tutorialModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>();

			// Counter above zero means at least one pickup happened during this step, because
			// PickUp increments it.
			if (tutorialModule.GetTutorialStepCounter(StateID)>0)
			{
				_entity.ChangeStep(TutorialStep.OpenCraftForAxe);
			}
		}
		

		public override void Exit()
		{
            _playerObj.GetComponent<PlayerInput>().SetLookAtTarget( null);
			_playerObj.GetComponent<PlayerTargetFinder>()
					  .enabled = true;
			_entity.GetGestureManager().DeleteGesture();
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetButtonsManager().ActiveButtonOff();
			_entity.GetTutMessageManager().Hide();
			_entity.GetTargetManager().DeleteAllTargets();
			// Replaced with an empty action rather than left pointing at this state, so pickups
			// after the step no longer count toward it.
			PickupInteraction.OnTutorPickup = () => { };
			PlayerInput.IsLockMove = false;
		}



		private void PickUp()
		{
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>()
										.IncreaseTutorialStepCounter( StateID);
		}
	}
}
