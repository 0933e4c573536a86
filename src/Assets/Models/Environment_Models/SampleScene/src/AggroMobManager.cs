/*
 * Spawns one aggressive mob at a time on islands that have an aggro configuration. Setup resets
 * state and repeats the reset on every active scene change. The reset looks up the AggroMobs entry
 * for the current scene and, if one exists, starts Init. Init waits for the player, resolves the
 * mob definition and collects spawn points. Update then counts time only while no living mob
 * exists and, once the configured delay passes, spawns a new mob at the spawn point farthest from
 * the player.
 */
using System.Collections;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using Core.Character.AI;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class AggroMobManager : SingletonMonoBehaviour<AggroMobManager>
{
    private GameObject _player;
    private Transform[] _possibleSpawnPoints;
    private float _timer;
    private MobsDef _enemyToSpawn;
    private string _currentScenename;
    private AggroMobs _currentAggroConfig;
    private bool _spawnedOnce;
    private Transform _farestSpawnPoint;
    private AggroIslandMob _currentAggroMob;
    private bool _canSpawn;

    public void Setup()
    {
        Reset();
        SceneManager.activeSceneChanged += ActiveSceneChangedHandler;
    }

    /// <summary>
    /// Removes the scene-change handler that Setup added.
    /// </summary>
    protected override void OnReleaseResource()
    {
        SceneManager.activeSceneChanged -= ActiveSceneChangedHandler;
    }

    private void ActiveSceneChangedHandler(Scene from, Scene to)
    {
        Reset();
    }

    private void Reset()
    {
        // Coroutines are stopped first so an Init from the previous scene cannot finish and
        // re-enable spawning with stale data.
        StopAllCoroutines();
        _timer = 0;
        _farestSpawnPoint = null;
        _currentAggroMob = null;
        _spawnedOnce = false;
        _canSpawn = false;
        _player = null;
        _enemyToSpawn = null;
        _possibleSpawnPoints = null;
        _currentScenename = SceneNames.CurrentScene;
        _currentAggroConfig = Definitions.GetAll<AggroMobs>().FirstOrDefault((x) => x.IslandName == _currentScenename);
        if (_currentAggroConfig != null)
        {
            StartCoroutine(Init());
        }
        else
        {
            Debug.Log($"no aggro config for {_currentScenename}");
        }
    }

    private IEnumerator Init()
    {
        // Polls once per frame until an object tagged Player exists.
        while (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
            yield return null;
        }
        //get enemy to spawn
        _enemyToSpawn = Definitions.GetAll<MobsDef>().First((x) => x.Id == _currentAggroConfig.EnemyName);
        _possibleSpawnPoints = GetPossibleSpawnPoints();
        if (_possibleSpawnPoints.Length == 0)
        {
            Debug.LogError($"no spawn points for {_currentScenename}");
            _canSpawn = false;
        }
        else
        {
            _canSpawn = true;
        }
    }

    private Transform[] GetPossibleSpawnPoints()
    {
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("AggroMobPoint");
        return spawns.Select((x) => x.transform).ToArray();
    }

    void Update()
    {
        if (!_canSpawn)
        {
            return;
        }
        //check if previosly spawned
        if(_currentAggroMob != null && !_currentAggroMob.IsDead)
        {
            return;
        }
        //check timer
        _timer += Time.deltaTime;
        // The first spawn waits SpawnTime; later ones wait SpawnAfterFirst.
        if(_timer > (_spawnedOnce ? _currentAggroConfig.SpawnAfterFirst : _currentAggroConfig.SpawnTime))
        {
            //find farest point
            float dist = 0;
            // For example, points 10, 40 and 25 units from the player select the one at 40.
            foreach(Transform tr in _possibleSpawnPoints)
            {
                float d = Vector3.Distance(_player.transform.position, tr.position);
                if(d > dist)
                {
                    _farestSpawnPoint = tr;
                    dist = d;
                }
            }
            //spawn
            NavMeshHit hit = new NavMeshHit();
            // The chosen point is snapped to the nearest NavMesh position within 100 units so the
            // mob starts on the mesh.
            NavMesh.SamplePosition(_farestSpawnPoint.position, out hit, 100, NavMesh.AllAreas);
            var toSpawnMobGO = GameObject.Instantiate(Resources.Load(_enemyToSpawn.PrefabName), hit.position, Quaternion.identity) as GameObject;
            var hInput = toSpawnMobGO.GetComponent<HumanoidInput>();
            hInput.SetAgression(true);
            _currentAggroMob = toSpawnMobGO.GetComponent<AggroIslandMob>();
            _currentAggroMob.SetMob(_enemyToSpawn);
            _spawnedOnce = true;
            _timer = 0;
        }
    }
}
