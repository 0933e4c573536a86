using System;
using System.Collections.Generic;
using System.Linq;

using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;

using SharedLogic.ConcreteSharedLogic.src.Items;

using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// This class is making all routes for moving from one island to other, setting correct canvases and teleporting raft from one island to other.
/// </summary>
public class TravelManager : MonoBehaviour {
    public static TravelManager instance;
    [SerializeField] List<AreaIsland> _allIslands;
    [SerializeField] List<Island> _islandConfigs;
    [SerializeField] List<RouteDistance> _allRoutes;
    NavMeshHit _hit;
    NavMeshHit _hit2;
    NavMeshPath _path;

    LineRenderer _lineRenderer;
    RaftTravelModule _raftTravelModule;

    public Action<AreaIsland, Route, Island> onTripCanStart;

    private RaftMover _raftMover;

    public List<AreaIsland> AllIslands { get { return _allIslands; } }

    private void OnEnable() {
        instance = this;
    }

    /// <summary>
    /// This function return AreaIsland class from list of all island by finding island name.
    /// </summary>
    /// <param name="islandName"> it is a name of nameKey, which you want to find.</param>
    public AreaIsland GetIslandByName(string islandName) => _allIslands.First(c => c.nameKey == islandName);


    /// <summary>
    /// We use Start function for setting all islands from which raft will move.
    /// </summary>
    void Start() {
        _raftMover = RaftMover.instance;
        _raftTravelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
        GetAllRoutes();
        GetAllIslandConfigs();
        SetIslands();
        //Go on all island and set some values
        var travelInfo = SetupCurrentTravelInfo(_raftTravelModule.GetFromTravel(), _raftTravelModule.GetToTravel());
        //Set raft to begin position
        if (_raftTravelModule.GetIsTravel()) {
            _raftMover.SetRaftNearIsland(travelInfo.StartPosition);
            _raftMover.CalculateAndShowRoute(travelInfo.StartPosition, travelInfo.EndPosition);
            ContinueTrip();
        }
        else {
            _raftMover.OnPathEnd();
            _raftMover.SetRaftNearIsland(travelInfo.EndPosition);
        }
    }

    public void ShowStartTripInformationCanvas(string destinationNameKey) {
        if (_allIslands == null) {
            Debug.LogWarning("ALL ISLANDS CONFIG IS NULL");
            return;
        }

        if (_raftTravelModule.GetIsTravel()) {
            return;
        }

        var travelInfo = SetupCurrentTravelInfo(_raftTravelModule.GetFromTravel(), destinationNameKey);
        _raftMover.CalculateAndShowRoute(travelInfo.StartPosition, travelInfo.EndPosition);

        OnTripCanStart(destinationNameKey);
    }

    /// <summary>
    /// Delete drawn route between islands.
    /// </summary>
    public void ClearRoute() {
        _raftMover.ClearRoute();
    }

    /// <summary>
    /// Function for starting new trip between islands
    /// </summary>
    /// <param name="destinationName"> KeyName of destination island</param>
    /// <param name="asFastTravel"> is it QuickTravel?</param>
    /// <param name="energyNeeded"> number of energy needed for fast travel. If don't choose it is 0 for fast travel</param>
    public void StartNewTrip(string destinationName, bool asFastTravel, int energyNeeded = 0) {
        if (asFastTravel) {
            _raftTravelModule.SetFastTravel(energyNeeded);
        }

        _raftTravelModule.StartTravelTo(destinationName);
        _raftMover.StartMoving(0, false);
    }

    public void ContinueTrip() => _raftMover.StartMoving(_raftTravelModule.GetTimeLeft(), _raftTravelModule.GetIsTravel());

    /// <summary>
    /// Return some parameters of current trip
    /// </summary>
    TravelInfo SetupCurrentTravelInfo(string startIslandName, string endIslandName) {
        TravelInfo travelInfo = new TravelInfo() { StartIslandName = startIslandName, EndIslandName = endIslandName };

        //Get exit and entering position to islands
        travelInfo.StartPosition = GetIslandSampePositionByName(startIslandName);
        travelInfo.EndPosition = GetIslandSampePositionByName(endIslandName);

        return travelInfo;
    }

    /// <summary>
    /// Actualising island by islandName and if it is active or not.
    /// </summary>
    void SetIslands() {
        foreach (var island in _islandConfigs) {
            var areaIsland = _allIslands.Find(x => x.nameKey == island.Id);
            if (areaIsland == null) continue;
            areaIsland.SetIsland(island.Enabled);
        }
    }

    /// <summary>
    /// Getting all configs for route and load it in _allRoutes
    /// </summary>
    void GetAllRoutes() {
        _allRoutes = new List<RouteDistance>();
        var routes = Definitions.GetAll<Route>();

        foreach (var route in routes) {
            var routeNew = new RouteDistance() {
                From = route.From,
                To = route.To,
                Distance = route.Distance,
                EnergyNeeded = route.EnergyNeeded
            };

            _allRoutes.Add(routeNew);
        }
    }

    public List<Route> GetAllRoutesFromTo(string from, string to) {
        var listOfCorrectRoutes = new List<Route>();
        foreach (var route in _allRoutes) {
            if ((route.From == from && route.To == to) || (route.From == to && route.To == from)) {
                var routeNew = new Route() {
                    From = route.From,
                    To = route.To,
                    Distance = route.Distance,
                    EnergyNeeded = route.EnergyNeeded
                };
                listOfCorrectRoutes.Add(routeNew);
            }
        }

        return listOfCorrectRoutes; 
    }

    /// <summary>
    /// Gets current island. When travel ends this is the island you are currently on.
    /// </summary>
    /// <returns>Area island</returns>
    public AreaIsland GetCurrentIsland() => _allIslands.Find(x => x.nameKey == _raftTravelModule.GetToTravel());

    /// <summary>
    /// Gets Route that is currently set.
    /// </summary>
    /// <returns>Route or null.</returns>
    public Route GetRoute() => _raftTravelModule.TravelRoute();
    public Route GetRouteTo(string to) {
        return _raftTravelModule.GetRoute(GetCurrentIsland().nameKey, to);
    }

    /// <summary>
    /// Return nearest free position of island by islandName
    /// </summary>
    Vector3 GetIslandSampePositionByName(string islandName) {
        var position = _allIslands.First(x => x.nameKey == islandName).GetSwimToPoint();
        NavMeshHit hitTemp = default;
        NavMesh.SamplePosition(position, out hitTemp, 50f, -1);

        return hitTemp.position;
    }

    /// <summary>
    /// Getting all configs for islands and load it in _islandConfigs
    /// </summary>
    void GetAllIslandConfigs() {
        _islandConfigs = new List<Island>();
        var islands = Definitions.GetAll<Island>();

        foreach (var island in islands) {
            _islandConfigs.Add(island.Copy());
        }
    }

    /// <summary>
    /// Getting current island config
    /// </summary>
    public Island GetCurrentIslandConfig() => GetIslandConfig(GetCurrentIsland().nameKey);

    /// <summary>
    /// Getting island config by name
    /// </summary>
    /// <param name="islandName"> is the name of island, which you want to find</param>
    public Island GetIslandConfig(string islandName) => _islandConfigs.Find(x => x.Id == islandName);

    /// <summary>
    /// Getting island transform by name
    /// </summary>
    public Transform GetIslandTrans(string islandName) => _allIslands.Find(x => x.nameKey == islandName).transform;

    /// <summary>
    /// Actualising canvases wit all parameters
    /// </summary>
    /// <param name="destinationNameKey"> KeyName of destination island</param>
    void OnTripCanStart(string destinationNameKey) {
        var destination = _allIslands.FirstOrDefault(x => x.nameKey == destinationNameKey);
        onTripCanStart?.Invoke(destination, _raftTravelModule.TravelRoute(destinationNameKey), GetIslandConfig(destinationNameKey));
    }

    private class TravelInfo {
        public string StartIslandName;
        public string EndIslandName;

        public Vector3 StartPosition;
        public Vector3 EndPosition;
    }

    void Update() {
        ShowLineRenderer();
    }

    void ShowLineRenderer() {
        _hit = default;
        _hit2 = default;
        _path = new UnityEngine.AI.NavMeshPath();
        if (!_lineRenderer) _lineRenderer = GetComponent<LineRenderer>();
        foreach (var route in _allRoutes) {
            if (route.ShowLine) {
                NavMesh.SamplePosition(_allIslands.Find(x => x.nameKey == route.From).transform.position, out _hit, 50f, -1);
                NavMesh.SamplePosition(_allIslands.Find(x => x.nameKey == route.To).transform.position, out _hit2, 50f, -1);
                NavMesh.CalculatePath(_hit.position, _hit2.position, -1, _path);

                _lineRenderer.positionCount = _path.corners.Length;
                _lineRenderer.SetPositions(_path.corners);
                break;
            }
        }

        foreach (var route in _allRoutes) {
            if (route.ShowLine) {
                route.ShowLine = false;
            }
        }
    }

    [Serializable]
    class RouteDistance {
        public string From;
        public string To;
        public int Distance;
        public int EnergyNeeded;
        public bool ShowLine;
    }
    [Serializable]
    class RouteDistanceForJson {
        public string From;
        public string To;
        public int Distance;
        public int EnergyNeeded;
    }
}
