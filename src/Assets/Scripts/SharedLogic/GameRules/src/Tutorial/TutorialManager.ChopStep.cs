/*
 * Runs the tutorial step in which the player has to chop a tree. On entry it disables a set of HUD
 * buttons and puts a target marker on every chop interaction within 50 units of the player. It
 * also draws a way indicator to the nearest one and points the player's look-at target at it for
 * two seconds. Each frame it shows either a "hit it" prompt with the remaining chop count or a
 * "chop the tree" prompt, depending on whether a chop interaction is selected. A static chop event
 * increments a counter, and the first counted chop moves the tutorial to the War step. Exit undoes
 * the entry changes and unsubscribes the handler.
 */
using System.Collections;
using System.Linq;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions;
using Core.Interactions.Concrete;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Tutorial
{
    /// <summary>
    /// State of tutorial, where player chopping tree
    /// </summary>
    public class ChopStep : FSMState<TutorialManager, TutorialStep>
    {
        /// <summary>
        /// Incremented by Chop on each ChopInteraction.OnTutorChop event; any value above zero ends
        /// the step in Execute.
        /// </summary>
        private int _chopCount;
        private AbstractInteraction[] _interArray;
        private GameObject _playerObj;
        /// <summary>
        /// Stays false for the first two seconds after Enter, so Execute does not override the
        /// initial look toward the nearest tree.
        /// </summary>
        private bool _startLookDone;
        private GameObject _wayNotifObj;
        private WayNotifier _wayNotif;
        private float _chopDistance = 3f;

        #region Public Methods

        public override TutorialStep StateID => TutorialStep.Chop;

        public override void Enter()
        {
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

            // Matched by the unsubscribe in Exit; without it the static event would keep calling
            // into this state after the step ends.
            ChopInteraction.OnTutorChop += Chop;
            // Snapshot of Default-type interactions taken once on entry; the chop interactions are
            // picked out of it below.
            _interArray = AbstractInteraction.Interactions[(int)InteractionType.Default].Select(c => c.Value).ToArray();

            //Target is nearest chop interaction
            float shortestDistance = float.PositiveInfinity;
            // Stays null if no chop interaction is within 50 units; then no way indicator is
            // created and the look-at target is set to null.
            Transform targetTransform = null;
            
            for (int i = 0; i < _interArray.Length; i++)
            {
                if (_interArray[i] == null)
                    continue;
                var currDistance = Vector3.Distance(_interArray[i].transform.position, _playerObj.transform.position);
                // A tree at distance 60, for example, gets no marker and cannot become the nearest
                // target.
                if (currDistance > 50)
                    continue;

                ChopInteraction chopInteraction = _interArray[i] as ChopInteraction;
                if (chopInteraction != null)
                {
                    // The marker is placed 5 units above the tree.
                    _entity.GetTargetManager().CreateTarget(chopInteraction.transform.position + Vector3.up * 5,
                        chopInteraction.transform);

                    if (currDistance < shortestDistance)
                    {
                        shortestDistance = currDistance;
                        targetTransform = chopInteraction.transform;
                    }
                }
            }

            // Kept off for the whole step and re-enabled in Exit.
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = false;
            if (targetTransform != null)
                InitWay(targetTransform);
            _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(targetTransform);
            // Runs on the TutorialManager; after two seconds it clears the look-at target and sets
            // _startLookDone.
            _entity.StartCoroutine(SetNullTarget());
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(null);
            _startLookDone = true;
        }

        private void InitWay(Transform target)
        {
            // The instance is destroyed in Exit.
            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, target.transform.position, 3, 10, true);
        }

        public override void Execute()
        {
            // Re-enabled every frame, so the joystick stays usable throughout the step.
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);

            // With a chop interaction selected, the look-at follows its LookAtTarget once the
            // initial two seconds are over. The Interaction button is also highlighted, and the
            // prompt shows the remaining chop count from the object's InteractableIslandObject
            // component.
            if (AbstractInteraction.CurrentSelected != null && AbstractInteraction.CurrentSelected is ChopInteraction)
            {
                if (_startLookDone)
                {
                    _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(((ChopInteraction) AbstractInteraction
                        .CurrentSelected).LookAtTarget);
                }

                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 1f);

                
                _entity.GetTutMessageManager().Show(
                    string.Format(GameLocalization.Localize("tutorial_hit_it"),
                        AbstractInteraction.CurrentSelected.GetComponent<InteractableIslandObject>()
                            .GetRemainingChopCount()),
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0.0f));
            }
            else
            {
                // With no chop selection the look-at is cleared, but only after the two seconds,
                // so the initial look at the nearest tree is kept.
                if (_startLookDone)
                {
                    _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(null);
                }

                _entity.GetButtonsManager().ActiveButtonOff();
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_chop_tree"), new Vector3(Screen.width * 0.5f,Screen.height * 0.7f, 0.0f));
            }

            // Checked after the prompts are updated, so the prompt is still shown on the frame of
            // the first chop, before Exit hides it.
            if (_chopCount > 0)
            {
                _entity.ChangeStep(TutorialStep.War);
            }
        }

        public override void Exit()
        {
            _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(null);
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = true;
            _entity.GetTutMessageManager().Hide();
            _entity.GetGestureManager().DeleteGesture();
            // Restores the buttons disabled in Enter.
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            ChopInteraction.OnTutorChop -= Chop;
            // Clears the movement lock whether or not this step set it.
            PlayerInput.IsLockMove = false;
            // Removes the way indicator created in InitWay.
            Object.Destroy(_wayNotifObj);

        }

        #endregion

        #region Private Methods        

        private void Chop()
        {
            _chopCount++;
        }    

        #endregion
    }
}
