/*
 * Makes an AreaIsland whose model appears and disappears on events from the random island
 * generator. On enable it registers its key with the generator and listens for show and deactivate
 * events. Every instance receives these events and filters them by key. A frame after Start, it
 * shows the model if the player is on this island or the generator marks it active.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Debug = System.Diagnostics.Debug;
using UnityEngine;

public class AreaIslandRandom : AreaIsland
{
    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
    [SerializeField] private Vector3 _hidePos = new Vector3(0, 0, -2);
    private Vector3 _showPos = new Vector3(0, 0, 3);
 
    private void OnEnable()
    {
        IsRandomIsland = true;
        _randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
        _randomIslandsGeneratorModule.SetIsland(nameKey);
        _randomIslandsGeneratorModule.onIslandDeactivate += HideIsland;
        _randomIslandsGeneratorModule.onIslandShow += ShowIsland;
    }
    
    private void OnDisable()
    {
        _randomIslandsGeneratorModule.onIslandDeactivate -= HideIsland;
        _randomIslandsGeneratorModule.onIslandShow -= ShowIsland;
    }


    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        CheckIslandActive();
    }

    private void ShowIsland(string islandName)
    {
        if (islandName == nameKey)
        {
            _islandModel.transform.localPosition = _showPos;
            _islandModel.SetActive(true);
        }
    }

    private void HideIsland(string islandName)
    {
        // The island the player is currently on is never hidden.
        if (islandName == nameKey && TravelManager.instance.GetCurrentIsland().nameKey != nameKey)
        {
            StartCoroutine(DisableIsland()); 
        }
    }

    private void CheckIslandActive()
    {
        if (TravelManager.instance.GetCurrentIsland().nameKey == nameKey ||
            _randomIslandsGeneratorModule.GetIslandActive(nameKey))
        {
            _islandModel.SetActive(true);
        }
    }

    private IEnumerator DisableIsland()
    {
        while (Vector3.Distance(_islandModel.transform.localPosition, _hidePos) > 0.1f)
        {
            // MoveTowards with Time.deltaTime sinks the model at one unit per second. From the
            // show position (0,0,3) to the default hide position (0,0,-2) is 5 units, which takes
            // about five seconds before the model is deactivated.
            _islandModel.transform.localPosition =
                Vector3.MoveTowards(_islandModel.transform.localPosition, _hidePos, Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        _islandModel.SetActive(false);
        StopAllCoroutines();
    }
}
