/*
 * Scatters prefab instances over ground colliders inside a sphere around this object and records
 * their state with the shared island objects module. SpawnStuff first clears existing children. It
 * then samples random points on a spherical grid, drops each one onto the spawn layer with a
 * downward raycast and keeps the hits inside the height band. Finally it picks random kept points
 * and random configured entries to instantiate. One System.Random drives both the sampling and the
 * picking, so the same seed and the same scene colliders reproduce the same layout. In play mode a
 * stored sphere info supplies the seed and the saved per-object states; without one, fresh states
 * are created and registered.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace IslandGeneration
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(IslandObjectsConfig))]
    public class InSphereGenerator : MonoBehaviour
    {
        /// <summary>
        /// Angular step in radians for both grid angles. At 0.1 the polar loop runs about 32 times
        /// and the azimuth loop about 63 times, roughly 2000 samples; smaller steps raise that
        /// count quadratically.
        /// </summary>
        [Range(0.05f, 3.14f)]
        [SerializeField]
        private float _dens = 0.1f;
        [SerializeField]
        private int _spawnCount;
        [SerializeField]
        private float _spawnRadius;
        [SerializeField]
        private LayerMask _spawnLayer;
        [SerializeField]
        private float _minHeight;
        [SerializeField]
        private float _maxHeight = 1500;
        [SerializeField]
        private bool _isRandomSeed;
        [SerializeField]
        private float _deepLevel;
        [SerializeField]
        private bool _onlyVertical;
        [SerializeField]
        private bool _drawGizmos;
        /// <summary>
        /// Key of this generator's sphere info within the scene's island info, also written into
        /// each spawned object's state.
        /// </summary>
        [SerializeField]
        public int IndexOfSphere = -1;
        /// <summary>
        /// Used when random seeds are off, and always by the gizmo preview.
        /// </summary>
        [SerializeField]
        private int _seed = 135;
        public Color GizmoColor = Color.green;
        
        private Vector3 _oldPos;
        public bool IsRandomSeed => _isRandomSeed;
        
        /// <summary>
        /// Static, so shared by every generator: it holds the first material seen under each
        /// cleaned name, and later spawned renderers with that name are switched to it.
        /// </summary>
        public static Dictionary<string, Material> Materials = new Dictionary<string, Material>();

        private void Start()
        {
            // With no configured objects there is nothing to pick from, so the component turns
            // itself off.
            if (GetComponent<IslandObjectsConfig>().Objects.Count == 0)
            {
                enabled = false;
                return;
            }
            
            // In edit mode spawning runs only through the context menu.
            if(Application.isPlaying)
                SpawnStuff();
        }

        public void SetRandomSeed(bool isRandom)
        {
            _isRandomSeed = isRandom;
        }

        /// <summary>
        /// Holds what a freshly spawned object needs for SetState until the sphere info has been
        /// registered.
        /// </summary>
        private struct RegisterStruct
        {
            public int index;
            public int indexOfSphere;
            public string Id;
            public string DropId;
            public IslandObject State;
        }

        [ContextMenu("SpawnStuff")]
        public void SpawnStuff()
        {
            var sceneName = SceneNames.CurrentScene;
            SphereInfo sphereInfo = null;
            IslandObjectsModule islandObjectsModule = null;

            if (Application.isPlaying)
            {
                islandObjectsModule = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>();
                var islandsInfo = islandObjectsModule.GetIslandInfo(sceneName);
                if (islandsInfo != null && islandsInfo.ContainsKey(IndexOfSphere))
                {
                    sphereInfo = islandsInfo[IndexOfSphere];                    
                }
            }

            // Random mode reuses the seed stored in the sphere info when there is one, otherwise
            // it draws a new one from 0 to 99999; fixed mode always uses _seed.
            var seed = _isRandomSeed ? (sphereInfo?.Seed).HasValue ? sphereInfo.Seed : Random.Range(0, 100000) : _seed;
            // Clears the previous layout so a rerun replaces objects rather than adding to them.
            DestroyAllChildren();

            var rand = new System.Random(seed);
            var positions = new List<Vector3>();
            var normals = new List<Vector3>();

            for (float tetta = 0; tetta < 3.14f; tetta += _dens)
                for (float psy = 0; psy < 6.28f; psy += _dens)
                {
                    // Radius in hundredths, below _spawnRadius: with 5, Next(0, 500) gives 0 to
                    // 4.99. There is exactly one draw per sample, hit or miss, so the picks after
                    // the loop stay in step for a given _dens.
                    var radius = rand.Next(0, Mathf.RoundToInt(100 * _spawnRadius)) / 100f;
                    var point = GetPointOnSphere(transform.position, tetta, psy, radius);
                    var normal = Vector3.zero;
                    // The ray reaches as far below the sphere centre as the sample lies above it.
                    // On a hit, point and normal are replaced by the ground values.
                    if (GetGroundPoint(point, 2 * (point.y - transform.position.y), _spawnLayer, out point, out normal))
                    {
                        // Both height bounds are exclusive.
                        if (point.y > _minHeight && point.y < _maxHeight)
                        {
                            positions.Add(point);
                            normals.Add(normal);
                        }
                    }
                }

            // Filled only when no sphere info exists; with stored info each object gets its state
            // immediately.
            Dictionary<GameObject, RegisterStruct> dict = null;
            if (sphereInfo == null)
                dict = new Dictionary<GameObject, RegisterStruct>();

            var objects = GetComponent<IslandObjectsConfig>();


            {                
                for (int i = 0; i < _spawnCount; i++)
                {
                    // Stops early when there are fewer valid ground points than _spawnCount.
                    if (positions.Count == 0)
                        break;
                    var posId = rand.Next(0, positions.Count);
                    var index = rand.Next(0, objects.Objects.Count);
                    var kvpItem = objects.Objects[index];
                    var Id = kvpItem.Key;
                    var DropId = kvpItem.Value;
                    var go = Instantiate(Resources.Load(ConcreteSharedLogic.src.Items.Definitions.GetIIslandSpawnable(Id).GetPrefabName())) as GameObject;
                    var renders = go.GetComponentsInChildren<Renderer>(true);
                    // Materials are merged only in play mode. Renderers whose material has an
                    // outline colour property keep their own material.
                    if (Application.isPlaying)
                        for (int j = 0; j < renders.Length; j++)
                        {
                            var ren = renders[j];
                            if (ren.sharedMaterial == null)
                            {
                                Debug.LogWarning("found rend with null material " + go.name);
                                continue;
                            }
                            var sharedMaterial = ren.sharedMaterial;
                            if (sharedMaterial.HasProperty("_outlineColor"))
                                continue;
                            // Removes the suffix Unity gives instanced material names, so a copy
                            // is keyed like its source.
                            var materialName = ren.sharedMaterial.name.Replace("(Instance)", string.Empty).Trim();
                            if (Materials.ContainsKey(materialName))
                                ren.sharedMaterial = Materials[materialName];
                            else
                                Materials[materialName] = sharedMaterial;
                        }

                    go.transform.position = positions[posId];
                    go.transform.up = normals[posId];
                    // Shifts the object along the surface normal, or straight up when
                    // _onlyVertical is set.
                    go.transform.position += go.transform.up * _deepLevel;
                    go.transform.SetParent(transform);

                    // Removing the used point keeps two objects off the same spot; both lists
                    // shrink together and stay index-aligned.
                    positions.RemoveAt(posId);
                    normals.RemoveAt(posId);
                    if (sphereInfo != null)
                    {
                        var component = go.GetComponent<IIslandObject>();                        
                        // Restores the saved state whose Id equals the spawn index i, or creates a
                        // new one. SingleOrDefault throws if two saved states share that Id.
                        component.SetState(i, IndexOfSphere, Id, DropId,                            
                            sphereInfo.IslandObjects.SingleOrDefault(c => c.Id == i) ?? IslandObject.CreateById(i));
                    }
                    else
                        dict.Add(go, new RegisterStruct() { State = IslandObject.CreateById(i), DropId = DropId, Id = Id, indexOfSphere = IndexOfSphere, index = i });
                }
            }

            // islandObjectsModule is null outside play mode, so spawns made in edit mode register
            // nothing.
            if (sphereInfo == null && islandObjectsModule != null)
            {
                // Registers the new states before handing them to the objects. The stored seed is
                // 0 in fixed-seed mode because the seed then comes from _seed again.
                islandObjectsModule.RegisterSphereInfo(sceneName, IndexOfSphere, !_isRandomSeed ? 0 : seed, dict.Values.Select(c => c.State).ToArray());
                foreach (var go in dict)
                {
                    var component = go.Key.GetComponent<IIslandObject>();
                    var register = go.Value;
                    component.SetState(register.index, register.indexOfSphere, register.Id, register.DropId, register.State);
                }
            }

            foamCamera.NeedUpdate = true;
        }

        public void DestroyAllChildren()
        {
            // Children are collected first because DestroyImmediate removes each one at once,
            // which would shift the indices of the rest.
            Transform[] allChildren = new Transform[transform.childCount];

            for (int i = 0; i < allChildren.Length; i++)
            {
                allChildren[i] = transform.GetChild(i);
            }

            for (int i = 0; i < allChildren.Length; i++)
            {
                DestroyImmediate(allChildren[i].gameObject);
            }
        }

        /// <summary>
        /// Spherical-to-Cartesian offset with the polar axis along z: tetta 0 points along +z, and
        /// tetta π/2 with psy π/2 points along +y.
        /// </summary>
        private Vector3 GetPointOnSphere(Vector3 origin, float tetta, float psy, float radius)
        {
            origin.x += radius * Mathf.Sin(tetta) * Mathf.Cos(psy);
            origin.y += radius * Mathf.Sin(tetta) * Mathf.Sin(psy);
            origin.z += radius * Mathf.Cos(tetta);

            return origin;
        }

        private bool GetGroundPoint(Vector3 origin, float distance, LayerMask spawnLayer, out Vector3 newPoint, out Vector3 normalPoint)
        {
            // Trigger colliders are ignored.
            var result = Physics.Raycast(origin, Vector3.down, out RaycastHit hit, distance, ((int)spawnLayer), QueryTriggerInteraction.Ignore);

            if(result)
            {
                newPoint = hit.point;
                if (_onlyVertical)
                    normalPoint = Vector3.up;
                else
                    normalPoint = hit.normal;
            }
            else
            {
                // A miss leaves the point unchanged and reports false.
                newPoint = origin;
                normalPoint = Vector3.up;                
            }

            return result;
        }

        private void OnDrawGizmos()
        {
            if (!_drawGizmos)
                return;
            // Uses the fixed _seed and the same draws as SpawnStuff, so the marks match a
            // fixed-seed spawn's candidate points, though without the height filter.
            var rand = new System.Random(_seed);

            Gizmos.color = GizmoColor;
            Gizmos.DrawWireSphere(transform.position, _spawnRadius);

            for (float tetta = 0; tetta < 3.14f; tetta += _dens)
                for (float psy = 0; psy < 6.28f; psy += _dens)
                {
                    var radius = rand.Next(0, Mathf.RoundToInt(100 * _spawnRadius)) / 100f;
                    var point = GetPointOnSphere(transform.position, tetta, psy, radius);
                    var normal = Vector3.zero;
                    if (GetGroundPoint(point, 2 * (point.y - transform.position.y), _spawnLayer, out point, out normal))
                    {
                        Gizmos.DrawLine(point, point + Vector3.up * _spawnRadius * 0.05f);
                    }
                }
        }
    }
}
