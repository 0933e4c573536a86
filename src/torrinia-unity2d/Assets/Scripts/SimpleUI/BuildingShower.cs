/*
 * Slides the building controls in and out and keeps the player's interaction mode in step with the
 * active building tool. Show and Hide switch the state, reset the animation clock, toggle the
 * pre-foundation meshes and the building effect, change the joystick and movement style, and
 * report to Anal.AnalManager. Update then moves three panels between their show and hide
 * coordinates over _estimatedTime seconds. On every frame, it also sets the interaction type from
 * the state and from whichever manager object is active. Player components are found by a
 * coroutine after enabling, and the code that uses them checks for null until then.
 */
using System.Collections;
using Core.Building;
using Core.Interactions;
using CustomInput;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src;
using UnityEngine;
using Core.Character;
using DarkTonic.MasterAudio;

namespace SimpleUI
{
    public class BuildingShower : MonoBehaviour
    {
        [SerializeField] private ShowHideBuildButton _closeButton;
        [SerializeField] private CustomJoyStick _joystick;

        [SerializeField]
        private GameObject _buildButton;

        [SerializeField] private BuildingUIState _state;

        [SerializeField]
        private RectTransform _buildTrans;

        [SerializeField] private Vector2 _buildShowCoords, _buildHideCoords;

        [SerializeField]
        private RectTransform _buttonsTrans;

        [SerializeField] private Vector2 _buttonsShowCoords, _buttonsHideCoords;

        [SerializeField]
        private RectTransform _bottomButtonsTrans;

        [SerializeField] private Vector2 _bottomButtonsShowCoords, _bottomButtonsHideCoords;

        [SerializeField]
        private GameObject _buildingManagerObj;

        [SerializeField] private GameObject _upgradingManagerObj;
        [SerializeField] private GameObject _furnituringManagerObj;

        [SerializeField] private GameObject _destroyingManagerObj;

        [SerializeField] private float _estimatedTime = 1.5f;
        /// <summary>
        /// Seconds since the last Show or Hide; divided by _estimatedTime, it gives the animation
        /// progress.
        /// </summary>
        private float _time;

        private GameObject _player;
        private InteractionDetector _interactionDetector;
        private MoveStyleManager _moveStyleManager;

        /// <summary>
        /// Holds one renderer per object tagged AnchorFound and is refilled on each enable; an
        /// entry is null when that object has no MeshRenderer in its children.
        /// </summary>
        private MeshRenderer[] _preFoundationMeshes;

        public UpgradeUnitUI UpgradeUI;

        public DeleteUnitUI DeleteUI;
        
        public BuildingUIState GetBuildingUIState() => _state;
        
        private GameObject _buildingVfx;
        
        private void OnEnable()
        {
            _buildTrans.gameObject.SetActive(true);
            
            var tags = GameObject.FindGameObjectsWithTag("AnchorFound");
            _preFoundationMeshes = new MeshRenderer[tags.Length];
            for (int i = 0; i < _preFoundationMeshes.Length; i++)
            {
                _preFoundationMeshes[i] = tags[i].GetComponentInChildren<MeshRenderer>();
            }
            
            _buildingVfx = GameObject.FindGameObjectWithTag("BuildingVfx");
            
            // The meshes and the effect start hidden whatever the state, and only Show makes them
            // visible.
            SetPreFoundVisible(false);
            StartCoroutine(StartInit());
        }
        private void OnDisable()
        {
            // Runs whenever this object is disabled, whatever the current state.
            _closeButton.HideBuildUI();
        }

        private void SetPreFoundVisible(bool state)
        {
            for (int i = 0; i < _preFoundationMeshes.Length; i++)
            {
                if (_preFoundationMeshes[i] != null)
                {
                    _preFoundationMeshes[i].enabled = state;
                }
            }

            if (_buildingVfx != null)
            {
                _buildingVfx.SetActive(state);
            }
        }

        IEnumerator StartInit()
        {
            _time = _estimatedTime; // Что бы сразу применялись факты, что активно все, что надо

            // Polls once per frame until an object tagged Player exists, then caches its
            // InteractionDetector and MoveStyleManager.
            while (_player == null)
            {
                _player = GameObject.FindGameObjectWithTag("Player");
                if (_player != null)
                {
                    _interactionDetector = _player.GetComponent<InteractionDetector>();
                    _moveStyleManager = _player.GetComponent<MoveStyleManager>();
                }

                yield return null;
            }

            // Runs after the player is found, or at once if an earlier enable already cached the
            // player; the build button shows only if some Building exists at that moment.
            var pairedBuilding = FindObjectOfType<Core.Building.Building>();
            _buildButton.SetActive(pairedBuilding != null);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            // Restarting the clock at zero replays the slide from its start.
            _time = 0;
            _state = BuildingUIState.Show;
            
            SetPreFoundVisible(true);
            
            _joystick.SetNewType(CustomJoyStick.JoystickType.ForCreationMode);
            // The move style changes only after StartInit has found the player.
            if (_moveStyleManager != null)
            {
                _moveStyleManager.SetMoveStyle(MoveStyle.Walk);
            }

            // Reports true together with the player's level and the current scene; Hide reports
            // false.
            Anal.AnalManager.OnBuildShow(true, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), 
                SceneNames.CurrentScene);
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            _time = 0;
            _state = BuildingUIState.Hide;
            
            SetPreFoundVisible(false);
            
            _joystick.SetNewType(CustomJoyStick.JoystickType.Default);
            if (_moveStyleManager != null)
            {
                _moveStyleManager.SetStyleToRun();
            }
            
            Anal.AnalManager.OnBuildShow(false, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), 
                SceneNames.CurrentScene);
        }

        private void Update()
        {
            // The clock stops once it passes _estimatedTime, possibly overshooting by one frame's
            // delta; Vector2.Lerp clamps t to 1, so the panels rest at their end positions. With
            // _estimatedTime 1.5 and _time 0.75, t is 0.5 and each panel sits halfway.
            if (_time <= _estimatedTime) _time += Time.deltaTime;

            switch (_state)
            {
                case BuildingUIState.Hide:
                    // Hiding brings the side and bottom buttons to their show coordinates while
                    // the build panel moves to its hide coordinates; Show runs the same three
                    // paths in reverse.
                    _buttonsTrans.anchoredPosition = Vector2.Lerp(_buttonsHideCoords, _buttonsShowCoords, _time / _estimatedTime);
                    _buildTrans.anchoredPosition = Vector2.Lerp(_buildShowCoords, _buildHideCoords, _time / _estimatedTime);
                    _bottomButtonsTrans.anchoredPosition = Vector2.Lerp(_bottomButtonsHideCoords, _bottomButtonsShowCoords, _time / _estimatedTime);
                    // Applied on every frame of the Hide state, not only when the state changes.
                    if (_interactionDetector != null)
                    {
                        _interactionDetector.SetInteractionType(InteractionType.Default);
                    }
                    
                    break;

                case BuildingUIState.Show:
                    _buttonsTrans.anchoredPosition = Vector2.Lerp(_buttonsShowCoords, _buttonsHideCoords, _time / _estimatedTime);
                    _buildTrans.anchoredPosition = Vector2.Lerp(_buildHideCoords, _buildShowCoords, _time / _estimatedTime);
                    _bottomButtonsTrans.anchoredPosition = Vector2.Lerp(_bottomButtonsShowCoords, _bottomButtonsHideCoords, _time / _estimatedTime);
                    
                    if (_interactionDetector != null)
                    {
                        // The first active manager in this order decides the type: build and
                        // furnituring give Default, upgrading gives Upgrade, and destroying gives
                        // Destroy. If none is active, the type is left as it was.
                        if (_buildingManagerObj.activeSelf)
                        {
                            _interactionDetector.SetInteractionType(InteractionType.Default);
                        }
                        else if (_upgradingManagerObj.activeSelf)
                        {
                            _interactionDetector.SetInteractionType(InteractionType.Upgrade);
                        }
                        else if (_furnituringManagerObj.activeSelf)
                        {
                            _interactionDetector.SetInteractionType(InteractionType.Default);
                        }
                        else if (_destroyingManagerObj.activeSelf)
                        {
                            _interactionDetector.SetInteractionType(InteractionType.Destroy);
                        }
                    }
                    
                    break;
            }
        }

        private void PlayGUISound()
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }
    }
}
