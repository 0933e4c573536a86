/*
 * Drives the loading scene. Start waits for the shared logic to initialize and, if no target scene
 * was set, picks one. It then loads that scene asynchronously, holding activation until UI views
 * are preloaded and the island is entered. The static _sceneToLoad carries the target across scene
 * switches: Load stores it and opens the loading scene, whose loader instance reads it. On the
 * next active-scene change LoadResources spawns the player, raft and any dead-player marker, then
 * unsubscribes. Meanwhile Update animates the title dots and shows the shared logic's status text.
 */
using System.Collections;
using ConcreteSharedLogic.src;
using Core.Character;
using Core.Character.InputSpace;
using Core.Settings;
using DarkTonic.MasterAudio;
using IslandGeneration;
using MiniMap;
using Networking;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using Tutorial;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Core
{
    /// <summary>
    /// Ждёт инициализации шаредлоджика, показывает заставку с прогрессом
    /// и загружает в фоне следующую сцену.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        #region References
        /// <summary>
        /// Static so it survives scene loads; Awake creates it only when no earlier loader has.
        /// </summary>
        public static LogManager LogManager;
        #endregion

        [SerializeField] private Text _versionText;
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _informationText;
        [SerializeField] private Image _loadingindicator;

        /// <summary>
        /// Six frames cycled by Update; the final empty entry hides the dots for one step before
        /// the cycle restarts at ".".
        /// </summary>
        private string[] _infoDotsVariants = new string[6] { ".", "..", "...", "....", ".....", string.Empty };

        /// <summary>
        /// Target scene that outlives the loader instance; null or empty makes
        /// InitializeSharedLogic choose HomeScene or WorldMap.
        /// </summary>
        private static string _sceneToLoad;
        private const string PlayerSpawnGameStart = "PlayerSpawnGameStart";
        private const string PlayerSpawnTag = "PlayerSpawn";
        private const string RaftSpawnTag = "RaftSpawn";
        private const string DeadPlayerPrefab = "Player/DeadCharacter";
        private const string PlayerPrefab = "Player/Character";
        private const string RaftPrefab = "Raft/island_raft";
        
        private string _infoDots;
        private int _infodotNumber;
        private float _timer;

        private void Awake()
        {
            var proFlag = Constants.IsProVersion ? "PRO" : string.Empty;
            _versionText.text = string.Format("v.{0} {1} {2}", Application.version, proFlag, TokenManager.Token);
            _informationText.text = string.Empty;
            if (LogManager == null)
            {
                Debug.Log("initing log manager");
                LogManager = new LogManager();
            }

            if (!Anal.AnalManager.Inited)
            {
                Debug.Log("initing analytics manager");
                Anal.AnalManager.Init();
            }

            if (!GALMEZA.Plugins.Splunk.SplunkController.IsSessionStarted)
            {
                Debug.Log("initing splunk");
                GALMEZA.Plugins.Splunk.SplunkController.Init();
            }
            IAPHelper.Create();
            IAPHelper.inst.Request_IAPFlag();
        }

        void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // FpsLock set gives 60 frames per second, unset gives 30.
            Application.targetFrameRate = !SettingsController.GetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock) ? 30 : 60;
            Debug.Log(!SettingsController.GetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock) ? 30 : 60);
            // The physics step follows the frame cap, e.g. 1/60 ≈ 0.0167 s with FpsLock set, 1/30
            // ≈ 0.033 s without.
            Time.fixedDeltaTime = 1.0f / Application.targetFrameRate;
            _loadingindicator.fillAmount = 0;
            StartCoroutine(InitializeSharedLogic());
            if (MasterAudio.Instance == null)
            {
                MasterAudio.LoadSingletone();
            }

            SettingsController.UpdateVolumeLevel();
        }

        private void ProcceedAuthenticationbOnStart(bool result)
        {
            StartCoroutine(InitializeSharedLogic());
        }

        private IEnumerator InitializeSharedLogic()
        {
            var unitySharedLogic = UnitySharedLogic.Instance;
            // Polls once per frame; nothing after this loop runs until the shared logic reports it
            // is initialized.
            while (!unitySharedLogic.IsInitialized)
            {
                yield return null;
            }

            if(!NotifyController.HasInstance)
            {
                NotifyController.Instance.Setup();
            }
            if(!AggroMobManager.HasInstance)
            {
                AggroMobManager.Instance.Setup();
            }
            SettingsController.SetDeafultOptions();
            // Only when no caller set a target: until the first island has been exited the player
            // goes to HomeScene, afterwards to WorldMap.
            if(string.IsNullOrEmpty(_sceneToLoad))
            {
                _sceneToLoad = !UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().IsFirstIslandExitted()
                        ? SceneNames.HomeScene
                        : SceneNames.WorldMap;

            }
            StartCoroutine(LoadScseneAsync());

            // Subscribed here so LoadResources runs when the scene loaded by LoadScseneAsync
            // becomes active.
            SceneManager.activeSceneChanged += LoadResources;
        }

        /// <summary>
        /// arg1 is the newly active scene; the player, raft and minimap receiver are spawned only
        /// when it is not WorldMap.
        /// </summary>
        private void LoadResources(Scene arg0, Scene arg1)
        {

            IslandGeneration.InSphereGenerator.Materials.Clear();

            if (arg1.name != SceneNames.WorldMap)
            {
                SimpleUI.SimpleUI.Instance.Show<HUDView>();
            // Spawn player
                var player = Instantiate(Resources.Load(PlayerPrefab)) as GameObject;
                var playerSpawnPoint = GameObject.FindWithTag(PlayerSpawnTag);
                
                var borderManager = FindObjectOfType<BorderManager>();
                // If the scene has a BorderManager, the tutorial step sets the borders and, when
                // it yields one, a spawn point that replaces the PlayerSpawn-tagged object.
                if (borderManager != null)
                {
                    var lastStep = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetStep();
                    borderManager.SetupBorders(lastStep);
                    var spawnPoint = borderManager.GetSpawnPoint(lastStep);
                    if (spawnPoint != null)
                    {
                        playerSpawnPoint = spawnPoint.gameObject;
                    }
                }

                player.transform.position = playerSpawnPoint.transform.position;
                player.transform.rotation = playerSpawnPoint.transform.rotation;
                player.gameObject.SetActive(true);

            // Спавн плота
                var raft = Instantiate(Resources.Load(RaftPrefab)) as GameObject;
                var raftSpawnRoot = GameObject.FindWithTag(RaftSpawnTag).transform;
                
                // Reset before parenting with worldPositionStays false, so the raft sits exactly
                // at the RaftSpawn root's origin.
                raft.transform.position = Vector3.zero;
                raft.transform.rotation = Quaternion.identity;
                raft.transform.SetParent(raftSpawnRoot, false);
                raft.gameObject.SetActive(true);

                // Adds a receiver only when the main camera has none, so repeated loads do not
                // stack receivers.
                if(Camera.main.gameObject.GetComponent<MiniMapReceiver>()==null)
                {
                    var mmR = Camera.main.gameObject.AddComponent<MiniMapReceiver>(); 
                    mmR._isOrigin = true;
                    mmR._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("pers");
                }
            }

            // Спавн убитого игрока
                var dieInfo = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().GetDieInfo();
                // Checked for every scene, WorldMap included, but the marker appears only on the
                // island whose name matches the recorded death.
                if (dieInfo != null && dieInfo.IslandName == arg1.name)
                {
                    var deadPlayer = Instantiate(Resources.Load(DeadPlayerPrefab)) as GameObject;
                    deadPlayer.transform.position = dieInfo.DieCoords.ToVector3();
                    deadPlayer.GetComponent<DeadPlayer>().Setup(dieInfo.InventoryId);
                }

            // Removing the handler after one run keeps later scene changes from spawning a second
            // player and raft.
            SceneManager.activeSceneChanged -= LoadResources;
        }

        /// <summary>
        /// Unity calls this once after the first scene loads; when play starts in any scene other
        /// than the loading or privacy scene, Load routes it through the loading scene and back to
        /// that scene.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void SceneLoadHandler()
        {
            var sceneName = SceneManager.GetActiveScene().name;
            if (string.IsNullOrEmpty(sceneName) || sceneName == SceneNames.LoadingScene || sceneName == SceneNames.PrivacyPolicyScene)
            {
                return;
            }

            Load(sceneName);
        }

        /// <summary>
        /// Сохранение прогресса и запуск загрузчика
        /// </summary>
        public static void Load(string sceneName = null)
        {
            if (SimpleUI.SimpleUI.HasInstance)
            {
                SimpleUI.SimpleUI.Instance.CloseAll();
            }


            // Stored before the loading scene is requested so the next loader instance finds it;
            // SceneManager.LoadScene switches on a later frame, so the statistic below is still
            // recorded here.
            _sceneToLoad = sceneName;
        
            UnitySharedLogic.Instance.Save();

            SceneManager.LoadScene(SceneNames.LoadingScene);

            // The null-conditional skips the statistic when SharedLogic is not yet available.
            UnitySharedLogic.Instance.SharedLogic?.Get<StatisticModule>().StoreStatitic(ActionType.Travel, sceneName, 1);
        }

        private IEnumerator LoadScseneAsync()
        {

            // Releases assets no longer referenced before the next scene starts loading.
            var unload = Resources.UnloadUnusedAssets();

            while (!unload.isDone)
                yield return null;

            _loadingindicator.fillAmount = 0;

            var async = SceneManager.LoadSceneAsync(_sceneToLoad);
            // With activation held, Unity stops progress at 0.9, so the loop below ends there
            // rather than at 1.
            async.allowSceneActivation = false;

            while (async.progress < 0.9f)
            {
                _loadingindicator.fillAmount = async.progress;
                yield return null;
            }
        
            // The bar jumps to 0.98 because loading is done and only preloading and activation
            // remain.
            _loadingindicator.fillAmount = 0.98f;

            SimpleUI.SimpleUI.Instance.CloseAll();
        
            var sui = SimpleUI.SimpleUI.Instance;
        
            sui.Preload<InventoryView>();
            sui.Preload<CraftView>();
            sui.Preload<ShopManagerUI>();
            sui.Preload<CoinsShopUI>();

            // For island scenes the HUD is preloaded and island entry plus the player's level are
            // recorded before activation; WorldMap skips all of this.
            if(_sceneToLoad != SceneNames.WorldMap)
            {
                SimpleUI.SimpleUI.Instance.Preload<HUDView>();
                UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().EnterIsland(_sceneToLoad);
                Anal.AnalManager.OnEnterIsland(_sceneToLoad, UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl());
            }

            // Releasing activation lets the scene switch complete, which raises activeSceneChanged
            // and so runs LoadResources.
            async.allowSceneActivation = true;

            // The start gift dialog appears only in PRO builds, after the tutorial is completed,
            // and when GetStartGift returns true.
            if (Constants.IsProVersion && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted() && UnitySharedLogic.Instance.SharedLogic.Get<ProVersionModule>().GetStartGift())
            {

                SimpleUI.YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("start_gift_title"), GameLocalization.Localize("start_gift_description"), GameLocalization.Localize("ok_key"));
            }
        }
        /// <summary>
        /// After destroying singletons and resetting the token, clearing _sceneToLoad makes the new
        /// loader pick HomeScene or WorldMap again.
        /// </summary>
        public static void FullReload()
        {
            SingletonMonoBehaviours.DestroyAll();
            TokenManager.Reset();
            SceneManager.LoadScene(SceneNames.LoadingScene);
            _sceneToLoad = string.Empty;
            PlayerInput.IsLockMove = false;
        }

        private void Update()
        {
            _infoDots = _infoDotsVariants[_infodotNumber];

            _timer += Time.deltaTime;
            // Advances one frame every 0.3 s; resetting the timer to zero drops any overshoot.
            // Example: index 5 (empty) wraps to 0 (".").
            if (_timer > 0.3f)
            {
                if (_infodotNumber == _infoDotsVariants.Length-1)
                    _infodotNumber = 0;
                else
                    _infodotNumber += 1;
                _timer = 0;
            }

            _titleText.text = GameLocalization.Localize("loading_islands_key") + _infoDots;

            // Shows the shared logic's InfoStatus while it initializes, then the localized
            // island-objects text.
            _informationText.text = !UnitySharedLogic.Instance.IsInitialized
                    ? UnitySharedLogic.Instance.InfoStatus 
                    : GameLocalization.Localize("generate_island_objects_key");
        }
    }
}
