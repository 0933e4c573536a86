/*
 * Walks the player to the first building site and through four builds from the building menu.
 * Enter disables a set of HUD buttons and spawns a path notifier and a target marker toward the
 * site. It also turns the player toward the site for two seconds and subscribes to the build
 * event. Each frame, Execute frees movement and hides the blocker while the player is away from
 * the site. Within one unit it locks and snaps the player onto the site, tops up wood and steps a
 * blocker hole through the building button, the foundation entry and the confirm button. Four
 * counted builds and a closed menu lead to the box-crafting step.
 */
using System.Collections;
using CustomInput;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Character.InputSpace;
using Core.Building;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

using Toggle = UnityEngine.UI.Toggle;

namespace Tutorial
{
    public class BuildStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;
        private GameObject _wayNotifObj;
        private WayNotifier _wayNotif;
        private Toggle _foundToggle;
        private RectTransform _foundRectTrans;
        private PlayerInput _playerInput;
        private PlayerInventoryModule _playerInvenoryModule;
        public override TutorialStep StateID => TutorialStep.Build;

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

            // The build event raises this step's counter, which picks the site the player faces
            // and ends the step at four.
            BuildUnit.OnTutorBuild += AddCount;
            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_0");
            // The notifier is loaded from Resources and belongs to this step; Exit destroys it.
            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, _buildingPlaceObj.transform.position, 
                3f, 10f);
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = false;
            _playerInput = _playerObj.GetComponent<PlayerInput>();
            // The marker floats four units above the site and is removed once the player arrives.
            _entity.GetTargetManager().CreateTarget(_buildingPlaceObj.transform.position + Vector3.up * 4, _buildingPlaceObj.transform);
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_get_to_building_site"), 
                new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
            _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);
            // Started through the manager; after two seconds it clears the look-at target set just
            // above, so the forced facing is brief.
            _entity.StartCoroutine(SetNullTarget());
            _playerInvenoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2f);
            _playerObj.GetComponent<PlayerInput>().SetLookAtTarget(null);
        }

        public override void Execute()
        {
            // The exit test comes first so the step can finish wherever the player stands, and the
            // player is snapped back onto the site before the next step begins.
            if (_entity.GetBuildingShower().GetBuildingUIState() == SimpleUI.BuildingUIState.Hide 
            && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 4)
            {
                _playerObj.transform.position = _buildingPlaceObj.transform.position;
                _entity.ChangeStep(TutorialStep.OpenCraftForBox);
            }
            else if (Vector3.Distance(_playerObj.transform.position, _buildingPlaceObj.transform.position) < 1f)
            {
                PlayerInput.IsLockMove = true;
                _playerObj.transform.position = _buildingPlaceObj.transform.position;
                // Wood is topped up only when the count is below one, so the player always holds
                // at least one piece while at the site.
                if (_playerInvenoryModule.Count("res_wood") < 1)
                {
                    _playerInvenoryModule.Add("res_wood", 1);
                }
                
                _entity.GetButtonsManager().EnableButton("Build");
                _entity.GetTargetManager().DeleteAllTargets();
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_open_building"), 
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));

                if (_entity.GetBuildingShower().GetBuildingUIState() == SimpleUI.BuildingUIState.Show)
                {
                    _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_found_building"),
                        new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                    
                    if (_foundRectTrans == null)
                    {
                        // The foundation entry is the second child of the list content; until the
                        // list has two entries, the method returns and tries again next frame.
                        if (_entity.BuildingScrollViewRect.GetChild(0).GetChild(0).childCount < 2)
                        {
                            return;
                        }

                        _foundRectTrans = _entity.BuildingScrollViewRect.GetChild(0).GetChild(0).GetChild(1).GetComponent<RectTransform>();
                        _foundToggle = _foundRectTrans.GetComponentInChildren<Toggle>();
                    }
                    else
                    {
                        if (!_foundToggle.isOn)
                        {
                            SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(
                                _foundRectTrans, 1f);
                            SimpleUI.SimpleUI.Instance.Show<SimpleUI.ModalBlockerUI>();
                        }
                        else
                        {
                            // The counter turns the player toward the next site: after 0 builds
                            // BuildingPlace_1, after 1 BuildingPlace_4, after 2 BuildingPlace_3,
                            // after 3 BuildingPlace_2.
                            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 0)
                            {
                                _playerInput.SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("BuildingPlace_1").transform);
                            }
                            else if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 1)
                            {
                                _playerInput.SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("BuildingPlace_4").transform);
                            }
                            else if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 2)
                            {
                                _playerInput.SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("BuildingPlace_3").transform);
                            }
                            else if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 3)
                            {
                                _playerInput.SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("BuildingPlace_2").transform);
                            }
                            
                            SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(
                                _entity.AccessBuildButtonRect, 1f);
                            SimpleUI.SimpleUI.Instance.Show<SimpleUI.ModalBlockerUI>();
                            
                            // At four builds, the close prompt and a hole over the close button
                            // are issued after the confirm-button hole above.
                            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 4)
                            {
                                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_close_building"),
                                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                                SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(
                                    _entity.CloseBuildButtonRect, 1f);
                                SimpleUI.SimpleUI.Instance.Show<SimpleUI.ModalBlockerUI>();
                            }
                        }
                    }
                }
                else
                {
                    // The menu is not open yet, so the blocker points at the building button that
                    // was enabled above.
                    SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect, 1f);
                    SimpleUI.SimpleUI.Instance.Show<SimpleUI.ModalBlockerUI>();
                }
            }
            else
            {
                // Leaving the one-unit radius around the site frees movement and hides the
                // blocker.
                PlayerInput.IsLockMove = false;
                SimpleUI.SimpleUI.Instance.Hide<SimpleUI.ModalBlockerUI>();
            }
        }
        
        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }

        public override void Exit()
        {
            // Restores the buttons, look-at target, target finder and movement lock, removes the
            // markers and the path notifier, and unsubscribes so later builds stop counting.
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            BuildUnit.OnTutorBuild -= AddCount;
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = true;
            Object.Destroy(_wayNotifObj);
            PlayerInput.IsLockMove = false;
        }
    }
}
