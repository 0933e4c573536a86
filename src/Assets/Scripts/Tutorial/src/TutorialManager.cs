/*
 * Drives the in-game tutorial as a finite state machine keyed by TutorialStep. On Start it reads
 * the saved step and removes itself when the tutorial is completed or the scene is not
 * HomeLocation. Otherwise it registers one instance of every concrete state class found by
 * reflection and enters the saved step. ChangeStep moves between steps: it reports analytics,
 * persists the step, sets up borders and only then switches state. States reach the helper
 * managers through the getters, and some of these locate or create their target on first use.
 */
using System;
using System.Linq;
using Anal;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Tutorial
{
    public class TutorialManager : MonoBehaviour
    {
        private FiniteStateMachine<TutorialManager, TutorialStep> FSM;

        public Sprite SmallCircle;
        public Sprite BigCircle;

        public RectTransform BuildButtonRect;
        public RectTransform CloseBuildButtonRect;
        public RectTransform AccessBuildButtonRect;
        public RectTransform BuildingRect;
        public RectTransform BuildingScrollViewRect;
        public RectTransform FurnRect;
        public RectTransform FurnScrollViewRect;

        public RectTransform AttackButtonRect;

        [SerializeField] private BuildingShower _buildingShower;
        [SerializeField] private TutorialButtonsManager _tutButtonsManager;
        [SerializeField] private GestureManager _tutGestureManager;
        private TargetManager _tutTargetManager;
        private BorderManager _tutBorderManager;
        private TutorialMessage _tutMessageManager;
        private GameObject _playerObj;


        /// <summary>
        /// The step is saved and borders are set before FSM.ChangeState, so the new state starts
        /// after both are done.
        /// </summary>
        public void ChangeStep(TutorialStep newState)
        {
            AnalManager.TutorialSteps(newState);
            Debug.Log("Tutor phase is " + newState);
            SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().SetStep(newState);
            GetBorderManager().SetupBorders(newState);
            FSM.ChangeState(newState);
        }

        public TutorialButtonsManager GetButtonsManager() => _tutButtonsManager;
        public GestureManager GetGestureManager() => _tutGestureManager;

        /// <summary>
        /// Looked up lazily and cached; Unity's null check treats a destroyed instance as null, so
        /// a replaced manager is found again.
        /// </summary>
        public TargetManager GetTargetManager()
        {
            if (_tutTargetManager == null)
            {
                _tutTargetManager = FindObjectOfType<TargetManager>();
            }

            return _tutTargetManager;
        }

        public BorderManager GetBorderManager()
        {
            if (_tutBorderManager == null)
            {
                _tutBorderManager = FindObjectOfType<BorderManager>();
            }

            return _tutBorderManager;
        }

        public TutorialMessage GetTutMessageManager()
        {
            if (_tutMessageManager == null)
            {
                // Created from a Resources prefab on the first request and reused afterwards.
                _tutMessageManager = Instantiate(Resources.Load<GameObject>("Singletones/TutorialMessage"))
                    .GetComponent<TutorialMessage>();
            }

            return _tutMessageManager;
        }

        public GameObject GetPlayerObj() => _playerObj;


        public BuildingShower GetBuildingShower() => _buildingShower;

        void Start()
        {
            TutorialStep currentState =
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<TutorialModule>().GetStep();

            // Destroy(this) removes only this component and leaves the GameObject in place.
            if (currentState == TutorialStep.Completed || SceneNames.CurrentScene != "HomeLocation")
            {
                Destroy(this);
                return;
            }

            FSM = new FiniteStateMachine<TutorialManager, TutorialStep>(this);


            var types =
                System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
            // Abstract classes are skipped because they cannot be instantiated; each remaining
            // state needs a parameterless constructor for Activator.CreateInstance.
            Type[] stateTypes = types.Where(t => t.IsClass && !t.IsAbstract &&
                                                 t.IsSubclassOf(typeof(FSMState<TutorialManager, TutorialStep>)))
                .ToArray();

            foreach (var stateType in stateTypes)
            {
                FSM.RegisterState(Activator.CreateInstance(stateType) as FSMState<TutorialManager, TutorialStep>);
            }

            // Enters the saved step through ChangeStep, so resuming re-sends analytics and
            // re-applies borders.
            ChangeStep(currentState);
        }

        void Update()
        {
            FSM.Update();
        }

        public void DestroyThis()
        {
            Destroy(this);
        }
    }
}
