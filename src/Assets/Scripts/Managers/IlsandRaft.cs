/*
 * Lets the player leave an island by the raft and shows the way to it. Start turns each child
 * collider off for one frame. If the first island has not been exited, it waits for the tutorial
 * to finish, places a marker arrow above the raft and redraws a path from the player every
 * _wayRedrawPeriod seconds. Releasing the "Raft" button draws the same path at once. Entering the
 * trigger opens a yes/no dialog, and yes leaves the island and loads the world map.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using UnityEngine;

public class IlsandRaft : MonoBehaviour
{
    [SerializeField]
    private GameObject Arrow;
    [SerializeField]
    private float _wayRedrawPeriod = 15;

    private GameObject _playerObj;
    private GameObject _wayNotifObj;

    private WayNotifier _wayNotif;

    private void InitWay()
    {
        StartCoroutine(DrawWay(_wayRedrawPeriod));
    }

    IEnumerator Start()
    {
        // Includes inactive children; because each collider is re-enabled a frame later, this
        // takes as many frames as there are colliders.
        var colliders = GetComponentsInChildren<Collider>(true);
        foreach (var collider in colliders)
        {
            collider.enabled = false;
            yield return null;
            collider.enabled = true;
        }

        IslandObjectsModule islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        yield return new WaitForSeconds(1);

        TutorialModule tutorialModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>();
        // Only this branch places the arrow and starts the periodic path.
        if (!islandObjectsModule.IsFirstIslandExitted())
        {
            // Polled once per second.
            while (!tutorialModule.IsTutorialCompleted())
            {
                yield return new WaitForSeconds(1);
            }

            InstantiateTarget();
            InitWay();
        }
    }

    void Update()
    {
        if (CustomInput.CustomButton.AllButtons1["Raft"].GetButtonUp())
        {
            // DrawWay shares this field, so only one path object from these two sources exists at
            // a time.
            if (_wayNotifObj != null)
            {
                Destroy(_wayNotifObj);
            }
            // Found by tag each time; if no object has the tag, _playerObj is null and reading its
            // transform throws.
            _playerObj = GameObject.FindGameObjectWithTag("Player");

            _wayNotifObj = Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, transform.position, 3f, 10f, false);
        }
    }

    IEnumerator DrawWay(float period)
    {
        // Runs until this object is disabled or destroyed, rebuilding the notifier every period.
        while (true)
        {
            if (_wayNotifObj != null)
            {
                Destroy(_wayNotifObj);
            }

            _playerObj = GameObject.FindGameObjectWithTag("Player");

            _wayNotifObj = Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, transform.position, 3f, 10f, false);

            yield return new WaitForSeconds(period);
        }
    }

    void InstantiateTarget()
    {
        var go = Instantiate(Arrow).transform;

        // Twelve units above the raft, at twice the prefab's scale.
        go.position = transform.position + Vector3.up * 12f;
        go.localScale *= 2f;
    }

    void OnTriggerEnter(Collider other)
    {
        // Checks the root's tag so that a hit on any child collider of the player counts.
        if (other.transform.root.CompareTag("Player"))
        {
            YesNoDialog.Show(GameLocalization.Localize("back_to_worldmap_title"), GameLocalization.Localize("back_to_worldmap_description"),
                GameLocalization.Localize("yes_button_key"), GoToWroldMap,
                GameLocalization.Localize("no_button_key"), ()=> { });
        }
    }

    private void GoToWroldMap()
    {
        // Records the exit and the last island before the scene load starts.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().ExitIsland(SceneNames.CurrentScene);
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, SceneNames.CurrentScene);
        SceneLoader.Load("globalMap_1");
    }
}
