/*
 * Keeps the global map's regions in step with the shared region module, reveals a region when the
 * raft reaches its required lighthouse island, and works out the rectangle the camera may move in.
 * Start fetches the region module, subscribes to island arrival, syncs each area's enabled flag
 * and computes the bounds. OnDisable unsubscribes. Revealing an area flags it, sends the camera to
 * its look point and fades its material's _blend from 1 to 0 over about a second. After the fade
 * the bounds are recomputed and the module is told.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ConcreteSharedLogic.Modules;
using UnityEngine.SocialPlatforms.Impl;
using ConcreteSharedLogic.src;
using Anal;

public class AreaManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null for any caller that runs before this component's Start.
    /// </summary>
    public static AreaManager instance;
    [SerializeField]
    private List<AreaModel> _areas;
    [System.Serializable]
    class MoveAreaClass
    {
        public float maxX;
        public float maxZ;
        public float minX;
        public float minZ;
    }
    /// <summary>
    /// Bounds start at zero on every side and CalculateMoveArea only widens them, so the box always
    /// contains the origin and never shrinks when an area is later disabled.
    /// </summary>
    MoveAreaClass _moveArea = new MoveAreaClass();
    /// <summary>
    /// Margin in world units by which CanMoveCam lets the camera go past the bounds.
    /// </summary>
    float _camMoveDelta = 10f;
    float _maxX;
    float _maxZ;

    GlobalMapRegionModule _globalMapRegionModule;
    void Start()
    {
        instance = this;
        _globalMapRegionModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<GlobalMapRegionModule>();

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onIslandReached += OnIslandReached;
        SetAllRegions();
        CalculateMoveArea();
    }
    private void OnDisable()
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onIslandReached -= OnIslandReached;
    }

    /// <summary>
    /// The inspector value is passed to the module first and then replaced with what the module
    /// reports, so the module's stored state decides the final flag.
    /// </summary>
    void SetAllRegions()
    {
        foreach (AreaModel area in _areas)
        {
            _globalMapRegionModule.SetRegion(area.AreaName.ToString(), area.AreaEnabled);
            area.AreaEnabled = _globalMapRegionModule.IsRegionActive(area.AreaName.ToString());
        }
    }

    /// <summary>
    /// Every still-disabled area whose required lighthouse matches the reached island is revealed,
    /// so one arrival can unlock several areas. Areas that are already enabled are skipped and
    /// don't fade again.
    /// </summary>
    void OnIslandReached(string islandName)
    {
        foreach (AreaModel item in _areas)
        {
            if(item.NeededLighthouse == islandName && !item.AreaEnabled)
            {
                EnableArea(item);
            }
        }
    }
    [ContextMenu("Show Area")]
    public void EnableArea(AreaModel area)
    {
        area.AreaEnabled = true;
        CameraMover.Instance.SetPositionToMove(area.LookPoint);
        StartCoroutine(SmoothChangeMaterial(area));
    }


    /// <summary>
    /// Lowers _blend by the frame time each frame and stops once it drops below zero, so the fade
    /// lasts about one second. At 60 fps it goes 1, 0.983 and so on, and the last value set is just
    /// above zero until CalculateMoveArea snaps it to 0.
    /// </summary>
    IEnumerator SmoothChangeMaterial(AreaModel area)
    {
        float colorIndex = 1;
        while (colorIndex >= 0f)
        {
            area._regionMaterial.SetFloat("_blend", colorIndex);
            colorIndex -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The bounds and the module update only after the fade ends, so the camera can't enter the
        // new area while it is still appearing.
        CalculateMoveArea();
        _globalMapRegionModule.ActivateDeactivateRegion(area.AreaName.ToString(), area.AreaEnabled);
    }

    /// <summary>
    /// Also resets each material, setting disabled areas to 1 and enabled areas to 0. For example,
    /// enabled areas spanning x 5..40 and -20..10 give minX -20 and maxX 40.
    /// </summary>
    [ContextMenu("Calculate Area")]
    void CalculateMoveArea()
    {
        foreach(AreaModel item in _areas)
        {
            
            if (!item.AreaEnabled)
            {
                item._regionMaterial.SetFloat("_blend", 1);
                continue;
            }
            item._regionMaterial.SetFloat("_blend", 0);
            if (item.MaxX > _moveArea.maxX)
            {
                _moveArea.maxX = item.MaxX;
            }
            if (item.MinX < _moveArea.minX)
            {
                _moveArea.minX = item.MinX;
            }
            if (item.MaxZ > _moveArea.maxZ)
            {
                _moveArea.maxZ = item.MaxZ;
            }
            if (item.MinZ < _moveArea.minZ)
            {
                _moveArea.minZ = item.MinZ;
            }
        }
    }

    /// <summary>
    /// The returned y is always 0, dropping the input height, while x and z are held inside the
    /// current bounds.
    /// </summary>
    public Vector3 GetClampedVector3(Vector3 position)
    {
        float _clampedX = Mathf.Clamp(position.x, _moveArea.minX, _moveArea.maxX);
        float _clampedZ = Mathf.Clamp(position.z, _moveArea.minZ, _moveArea.maxZ);

        return new Vector3(_clampedX, 0, _clampedZ);
    }
    /// <summary>
    /// Uses strict comparisons against bounds widened by _camMoveDelta on each side. With maxX at
    /// 50, x must be below 60, and both axes must pass.
    /// </summary>
    public bool CanMoveCam(Vector3 camPos)
    {
        bool canMoveX = camPos.x < _moveArea.maxX + _camMoveDelta && camPos.x > _moveArea.minX - _camMoveDelta;
        bool canMoveZ = camPos.z < _moveArea.maxZ + _camMoveDelta && camPos.z > _moveArea.minZ - _camMoveDelta;
        return canMoveX && canMoveZ;
    }
    /// <summary>
    /// Draws each area's four corners and its look point in the editor as spheres of radius 1.
    /// </summary>
    void OnDrawGizmos()
    {
        foreach (AreaModel item in _areas)
        {
            Gizmos.DrawSphere(new Vector3(item.MaxX, 0, item.MaxZ), 1f);
            Gizmos.DrawSphere(new Vector3(item.MaxX, 0, item.MinZ), 1f);
            Gizmos.DrawSphere(new Vector3(item.MinX, 0, item.MinZ), 1f);
            Gizmos.DrawSphere(new Vector3(item.MinX, 0, item.MaxZ), 1f);

            Gizmos.DrawSphere(item.LookPoint, 1f);
        }
    }

}
[System.Serializable]
public class AreaModel
{
    public GlobalMapRegionModule.Areas AreaName;
    public bool AreaEnabled;
    public string NeededLighthouse;
    public AreaIsland[] _islandInArea;
    public float MaxX;
    public float MinX;
    public float MaxZ;
    public float MinZ;
    public Vector3 LookPoint;
    public Material _regionMaterial;

    /// <summary>
    /// Parameters map in order: top to MaxX, bottom to MinX, right to MaxZ and left to MinZ.
    /// </summary>
    public AreaModel(GlobalMapRegionModule.Areas name, float top, float bottom, float right, float left)
    {
        AreaName = name;
        MaxX = top;
        MinX = bottom;
        MaxZ = right;
        MinZ = left;
    }

    
}
