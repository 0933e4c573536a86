/*
 * Guides the player through placing a wooden box from the furniture tab of the building menu.
 * Enter locks movement, disables a set of HUD buttons, grants one box if none is held and
 * subscribes to the furniture build event. Execute then runs every frame, moving a modal blocker's
 * hole from the building button to the furniture tab, the box entry, the confirm button and the
 * close button as each UI state is reached. Once a build has been counted and the menu is closed,
 * it moves to the auto-harvest step, and Exit undoes the locks and the subscription.
 */
using CustomInput;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Character.InputSpace;
using Core.Building;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    public class BuildChestStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;
        private Toggle _boxToggle;
        private RectTransform _boxRectTrans;
        private Toggle _furnCategoryToggle;
        private PlayerInput _playerInput;
        public override TutorialStep StateID => TutorialStep.BuildChest;
        
        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");
            
            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_1");
            // Target finding stays off for the whole step and is turned back on in Exit.
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = false;
            _playerInput = _playerObj.GetComponent<PlayerInput>();
            // The box is granted only when the count is zero or less, so re-entering the step does
            // not stack extra boxes.
            if (UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("furniture_box_wood") <= 0) 
            {
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>()
                    .Add("furniture_box_wood", 1);
            }

            // The furniture build event raises the step counter that Execute compares against 1.
            FurnUnit.OnTutorBuild += AddCount;
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_get_to_building_site"), 
                new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
            PlayerInput.IsLockMove = true;
        }

        public override void Execute()
        {
            // Leaving needs both a counted build and a closed menu; closing the menu before
            // building falls through to the last branch, which points back at the building button.
            if (_entity.GetBuildingShower().GetBuildingUIState() == SimpleUI.BuildingUIState.Hide 
                && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 1)
            {
                _entity.ChangeStep(TutorialStep.AutoHarvest);
            }
            else if (_entity.GetBuildingShower().GetBuildingUIState() == SimpleUI.BuildingUIState.Show)
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(_entity.FurnRect, 1f);
                if (_boxRectTrans == null)
                {
                    
                    // The box entry is the second child of the furniture list's content, so the
                    // lookup returns early each frame until that list holds at least two entries.
                    if (_entity.FurnScrollViewRect.GetChild(1).GetChild(0).childCount < 2)
                    {
                        return;
                    }

                    _boxRectTrans = _entity.FurnScrollViewRect.GetChild(1).GetChild(0).GetChild(1).GetComponent<RectTransform>();
                    _boxToggle = _boxRectTrans.GetComponentInChildren<Toggle>();
                    _furnCategoryToggle = _entity.FurnRect.GetComponentInChildren<Toggle>(true);
                    // Returning here, like the early return above, skips showing the blocker for
                    // that frame.
                    return;
                }
                else
                {
                    // The checks run in order within one frame, so the furthest stage reached
                    // issues the last hole request: category tab, then box entry, then
                    // build-confirm button.
                    if (_furnCategoryToggle.isOn)
                    {
                        _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_building_furniture_choose"), 
                            new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                        SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(_boxRectTrans, 1f);
                        
                        if (_boxToggle.isOn)
                        {
                            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_box_building"), 
                                new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                            SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(
                                _entity.AccessBuildButtonRect, 1f);
                            _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);
                        }
                    }

                    // After a build has been counted, the close-button prompt and hole are issued
                    // after any of the hole requests above.
                    if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >=
                        1)
                    {
                        _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_close_building_box"),
                            new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                        SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(
                            _entity.CloseBuildButtonRect, 1f);
                    }
                }


            }
            else
            {
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_building_furniture_tab"), 
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.7f, 0));
                SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect, 1f);
            }
            
            // Reached only on frames that did not return early while the box entry was being
            // found.
            SimpleUI.SimpleUI.Instance.Show<SimpleUI.ModalBlockerUI>();
        }

        public override void Exit()
        {
            // Restores the buttons, targets, look-at target, target finder, movement lock and
            // event subscription that Enter and Execute changed.
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            SimpleUI.SimpleUI.Instance.Hide<SimpleUI.ModalBlockerUI>();
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<PlayerTargetFinder>().enabled = true;
			_entity.GetTutMessageManager().Hide();
            FurnUnit.OnTutorBuild -= AddCount;
            PlayerInput.IsLockMove = false;

        }

        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IncreaseTutorialStepCounter(StateID);
        }
    }
}
