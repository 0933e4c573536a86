/*
 * Places an island on the global map and keeps an icon over it in the map UI. SetIsland fetches
 * the region module and subscribes to its region updates. Each update rebuilds the icon, but only
 * while the island's region is active and its model is shown. The first instance to be enabled
 * fills two static tables mapping island ids to scene names and back, which all instances share.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Items;

public class AreaIsland : MonoBehaviour
{
    [SerializeField] private Vector3 _onIslandIconOffsetPos = new Vector3(0, 0, 0);
    public Vector3 _onIslandIconOffset = new Vector3(0, 5, 0);
    [SerializeField] GlobalMapRegionModule.Areas _region;
    [SerializeField] private GameObject _onIslandIcon;

    [SerializeField] private Transform _swimToPoint;

    public string nameKey;

    public bool IsRandomIsland = false;

    public GameObject _islandModel;

    private GlobalMapRegionModule _globalMapRegionModule;
    private GameObject _currentOnIslandIcon;

    SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectsModule _islandObjectsModule;

    public static Dictionary<string, string> SceneNamesToIslandMap = null;
    public static Dictionary<string, string> IslandNamesToSceneMap = null;

    /// <summary>
    /// Falls back to the island's own position when no swim-to point is assigned.
    /// </summary>
    public Vector3 GetSwimToPoint() => _swimToPoint != null ? _swimToPoint.position : transform.position;

    public void SetIsland(bool active)
    {
        // The module is cached here, so CanTravel and the icon methods need SetIsland to have run
        // first.
        _globalMapRegionModule = UnitySharedLogic.Instance.SharedLogic.Get<GlobalMapRegionModule>();
        _globalMapRegionModule.onRegionUpdate += SetIslandIcon;

        if (active)
        {
            SetIslandIcon();  
        }
        else
        {
            DisableIsland();
            return;
        }
    }

    private void DisableIsland()
    {
        _globalMapRegionModule.onRegionUpdate -= SetIslandIcon;
        _islandModel.SetActive(false);
    }

    public bool CanTravel()
    {
       // Both conditions must hold, so an island whose model is hidden reports false even in an
       // active region.
       return _globalMapRegionModule.IsRegionActive(_region.ToString()) && _islandModel.activeInHierarchy;
    }

    //timer на островах для событийного островка
    public void SetTimerIcon()
    {
        if (_currentOnIslandIcon != null)
        {
            Destroy(_currentOnIslandIcon);
        }


        // The previous icon is destroyed first, so each island keeps at most one. The new icon
        // goes first among the map UI children, so later siblings draw over it.
        _currentOnIslandIcon = Instantiate(_onIslandIcon, GlobalMapUI.Instance.GetOnMapUiTransform(), false);
        _currentOnIslandIcon.transform.SetAsFirstSibling();
        // Passes true for the timer variant, and unlike SetIslandIcon it does not check CanTravel.
        _currentOnIslandIcon.GetComponent<IIslandIcon>().SetIslandIcon(transform,
            TravelManager.instance.GetIslandConfig(nameKey).Difficult, true, this, _onIslandIconOffsetPos);
    }

    private void SetIslandIcon()
    {
        if (!CanTravel()) { return; }


        if (_currentOnIslandIcon != null)
        {
            Destroy(_currentOnIslandIcon);
        }


        _currentOnIslandIcon = Instantiate(_onIslandIcon, GlobalMapUI.Instance.GetOnMapUiTransform(), false);
        _currentOnIslandIcon.transform.SetAsFirstSibling();
        _currentOnIslandIcon.GetComponent<IIslandIcon>().SetIslandIcon(transform,
            TravelManager.instance.GetIslandConfig(nameKey).Difficult, false, this, _onIslandIconOffsetPos);
    }

    private void OnEnable()
    {
        // The maps are static, so the first enabled instance builds them and the rest reuse them.
        if (SceneNamesToIslandMap == null || IslandNamesToSceneMap == null)
        {
            SceneNamesToIslandMap = new Dictionary<string, string>();
            IslandNamesToSceneMap = new Dictionary<string, string>();

            List<Island> islands = Definitions.GetAll<Island>();

            foreach (var island in islands)
            {
                // Islands with this scene name are left out of both maps.
                if (island.SceneName == "UnderConstr")
                    continue;
                
                // Dictionary.Add throws on a repeated key, so island ids and their scene names
                // must each be unique.
                IslandNamesToSceneMap.Add(island.Id, island.SceneName);
                SceneNamesToIslandMap.Add(island.SceneName, island.Id);
            }
        }
    }

    
    // Создает родителя на том месте где был этот остров и переносит остров в него
    [ContextMenu("BLAH")]
    private void DoSomeStuff()
    {
        // Only an exactly empty key stops the action; a null key passes this check.
        if (nameKey == string.Empty)
        {
            //Island name key is empty
            return;
        }

        GameObject parent;
        parent = new GameObject();
        parent.name = name;
        transform.tag = tag;

        parent.transform.position = transform.position;

        // The new parent gets its own AreaIsland with the same key and this object as its model,
        // plus a 5 by 2 by 5 box collider.
        parent.AddComponent<AreaIsland>();

        parent.AddComponent<BoxCollider>().size = new Vector3(5, 2, 5);

        parent.GetComponent<AreaIsland>().nameKey = nameKey;
        parent.GetComponent<AreaIsland>()._islandModel = gameObject;

        name += "_model";
        transform.SetParent(parent.transform);
        
        // Removing this object's collider and AreaIsland leaves it as a plain model under the
        // parent.
        DestroyImmediate(GetComponent<Collider>());
        DestroyImmediate(GetComponent<AreaIsland>());
    }
}
