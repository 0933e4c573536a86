/*
 * Decides whether a random island event should start. SetRandomIslands reads island configs and
 * map islands, fetches the shared-logic module and evaluates the condition groups. After that,
 * Update asks the module to recheck the islands about once per second. Conditions are grouped by
 * ID, and a group qualifies when all its conditions pass and the spawn timer of its first pool
 * island has run out. The first group that qualifies starts one island along a route from the
 * current island.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;

using UnityEngine;

public class RandomIslandGenerator : MonoBehaviour {
    List<ConditionConfig> _configConditions = new List<ConditionConfig>();
    Dictionary<string, IslandCondition> _islandConditions;

    List<RandomIslandConfig> _allRandomIslands;
    List<AreaIsland> _islandOnMap;
    List<AreaIsland> _randomIslands;

    RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
    float _repeatTimer;

    IslandCondition _tempCondition;

    /// <returns> Returns true if island is available to spawn </returns>
    public bool SetRandomIslands() {
        _allRandomIslands = Definitions.GetAll<RandomIslandConfig>();
        _islandOnMap = TravelManager.instance.AllIslands;

        _randomIslands = _islandOnMap.FindAll(x => x.IsRandomIsland);

        _randomIslandsGeneratorModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();

        _randomIslandsGeneratorModule.CheckAllIslands();
        return CheckAllConditions();
    }

    void Update() {
        _repeatTimer += Time.deltaTime;
        // Stays idle until SetRandomIslands has fetched the module, and the timer resets after
        // each check, so checks run roughly once per second.
        if (_repeatTimer > 1f && _randomIslandsGeneratorModule != null) {
            _randomIslandsGeneratorModule.CheckAllIslands();
            _repeatTimer = 0f;
        }
    }

    bool CheckAllConditions() {
        LoadAllConditions();
        SetAllRandomIslands();

        foreach (var ic in _islandConditions) {
            int checkNumber = 0;
            // Conditions are checked in order and the first failure breaks out, so a group with no
            // conditions never spawns. For three conditions where the third fails, checkNumber
            // stops at 2.
            foreach (var condition in ic.Value.Conditions) {
                if (_randomIslandsGeneratorModule.CheckConditionByType(condition) || _randomIslandsGeneratorModule.CheckTemporaryByType(condition)) {
                    checkNumber++;
                }
                else {
                    break;
                }

                if (checkNumber == ic.Value.Conditions.Count && _randomIslandsGeneratorModule.GetTimeToSpawnLeft(ic.Value.IslandPool[0]) <= 0) {
                    SpawnIsland(ic);
                    // Only the first qualifying group is handled per call, and later groups are
                    // not checked.
                    return true;
                }
            }
        }

        return false;
    }

    void SpawnIsland(KeyValuePair<string, IslandCondition> islandCond) {
        if (_allRandomIslands == null) {
            throw new Exception("ERROR WHILE FINDING ISLAND FROM POOL");
        }

        List<Route> routes = new List<Route>();
        var island = _allRandomIslands.First(x => x.IslandName == islandCond.Value.IslandPool[0]);

        routes.AddRange(TravelManager.instance.GetAllRoutesFromTo(TravelManager.instance.GetCurrentIsland().nameKey, island.IslandName));

        foreach (var route in routes) {
            // Routes match in either direction, so the random island is whichever endpoint is not
            // the current island.
            var randomIsland = route.From != TravelManager.instance.GetCurrentIsland().nameKey ? route.From : route.To;

            if (_randomIslandsGeneratorModule.GetIslandActive(randomIsland)) continue;
            if (_randomIslandsGeneratorModule.GetTimeToSpawnLeft(randomIsland) > 0) continue;

            // Without CanReachInTime the lifetime comes from the route distance: distance 100
            // gives 80, and distance 13 gives 10.4, rounded to 10.
            var islandLifeTime = island.CanReachInTime ? island.LifeTime : Mathf.RoundToInt(route.Distance * 0.8f);
            _randomIslandsGeneratorModule.StartRandomIsland(randomIsland, islandLifeTime, islandCond.Value.RefreshTimer);

            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<EventIslandShow>().ShowIsland(randomIsland);

            // Stops after the first route that starts an island, and islands that are already
            // active or still on cooldown are skipped.
            break;
        }
    }

    void SetAllRandomIslands() {
        foreach (var randomIsland in _randomIslands) {
            _randomIslandsGeneratorModule.SetIsland(randomIsland.nameKey);
        }
    }

    void LoadAllConditions() {
        _configConditions = Definitions.GetAll<ConditionConfig>();
        _islandConditions = new Dictionary<string, IslandCondition>();
        foreach (var confCon in _configConditions) {

            // Configs sharing a ConditionID merge into one IslandCondition, whose IslandPool comes
            // from the first config with that ID.
            if (_islandConditions.ContainsKey(confCon.ConditionID)) {
                _tempCondition = _islandConditions.FirstOrDefault(x => x.Key == confCon.ConditionID).Value;
            }
            else {
                _tempCondition = new IslandCondition();
                _tempCondition.IslandPool = confCon.IslandPool;
            }

            _tempCondition.AddToList(confCon);
            _islandConditions.Remove(confCon.ConditionID);
            _islandConditions.Add(confCon.ConditionID, _tempCondition);
        }
    }
}
