/*
 * Runs the auto-harvest tutorial step. It counts chops and pickups through static tutorial
 * callbacks and prompts the player to switch auto-harvest on. It finishes the tutorial once the
 * player presses the button again or moves, or once three harvests have been counted.
 */
using CustomInput;
using ConcreteSharedLogic.src;
using Core.Character.InputSpace;
using Core.Interactions.Concrete;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Tutorial
{
	public class AutoHarvStep : FSMState<TutorialManager, TutorialStep>
	{
		private PlayerAutoHarvester _playerHarvester;
		private bool _isDeactivated;
		public override TutorialStep StateID => TutorialStep.AutoHarvest;

		public override void Enter()
		{
			// The true argument lets the search include a harvester component that is inactive on
			// the player.
			_playerHarvester = GameObject.FindGameObjectWithTag("Player")
				.GetComponentInChildren<PlayerAutoHarvester>(true);
			// Plain assignment replaces whatever callback was set before; Exit swaps in empty ones
			// so harvests stop counting after this step.
			ChopInteraction.OnTutorChop = AddCount;
			PickupInteraction.OnTutorPickup = AddCount;
		}

		public override void Execute()
		{
            // The counter is read from the shared tutorial module each frame. At three or more,
            // the step ends with the harvester forced off, and the flag keeps Deactivate from
            // running twice.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 3)
            {
                if(!_isDeactivated) { Deactivate(); }
                return;
            }

            if (_playerHarvester.enabled)
            {
                _entity.GetButtonsManager().ActiveButtonOff();
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_autoharvest_end"),
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                // Either a release of the auto-harvest button or a stick deflection above 0.1 on
                // either axis counts as acting; for example, a horizontal value of -0.2 ends the
                // tutorial.
                if (CustomButton.AllButtons1["AutoHarvest"].GetButtonUp()
                    || Mathf.Abs(CustomAxis.AllAxis["Horizontal"].GetAxisValue()) > 0.1f
                    || Mathf.Abs(CustomAxis.AllAxis["Vertical"].GetAxisValue()) > 0.1f)
                {
                    _entity.ChangeStep(TutorialStep.Completed);
                }
            }
            else
            {
                _entity.GetButtonsManager().ActiveButtonOn("AutoBody");
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_autoharvest_start"),
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
            }
        }

        private void Deactivate()
        {
            _isDeactivated = true;
            _playerHarvester.enabled = false;
            _entity.ChangeStep(TutorialStep.Completed);
        }

		private void AddCount()
		{
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }

		public override void Exit()
		{
			_entity.GetButtonsManager().ActiveButtonOff();
			_entity.GetTutMessageManager().Hide();
			ChopInteraction.OnTutorChop = () => { };
			PickupInteraction.OnTutorPickup = () => { };
		}
	}
}
