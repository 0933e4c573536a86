/*
 * Moves a building preview each frame to where the main camera looks, snaps it onto a tagged
 * anchor collider, and spawns the next building piece when Build is released. Update raycasts,
 * takes the first BuildParameters whose tag matches the hit, and asks FindNearestAnchor for the
 * closest nearby anchor where some turn leaves the preview's boxes free. GetOptimalAnchorAngle
 * keeps the free turn nearest the camera's yaw and restores every transform it touched, so Update
 * applies the winner itself. Build copies pose and stability to a new instance, then recalculates
 * and saves a frame later.
 */
using System.Collections;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// One placement rule set: the tag that marks its anchors, where the preview sits relative to
    /// an anchor, and which boxes must stay clear.
    /// </summary>
    [System.Serializable]
    public class BuildParameters
    {
        [SerializeField] private LayerMask _checkLayers;
        [SerializeField] private Vector3 _offsetPos;
        [SerializeField] private Vector3 _offsetRot;
        [SerializeField] private BoxCollider[] _colliders;
        [SerializeField] private string _anchorTag = "Anchor";
        
        public bool CheckAnchor(Collider col) {
            return col.CompareTag(_anchorTag);
        }
        
        /// <summary>
        /// Tests each box in world space, from its transform position, rotation and center
        /// direction with half its local size, against _checkLayers including triggers, and returns
        /// false at the first overlap. An empty array returns true.
        /// </summary>
        public bool CheckVolume() {
            bool flag = true;
            for (int i = 0; i < _colliders.Length; i++) {
                Vector3 checkCenter = _colliders[i].transform.position + _colliders[i].transform.TransformDirection(_colliders[i].center);
                Vector3 halfExtents = _colliders[i].size * 0.5f;
                Quaternion orientation = _colliders[i].transform.rotation;
                bool isCollided = Physics.CheckBox(checkCenter,
                    halfExtents, orientation, _checkLayers, QueryTriggerInteraction.Collide);
                if (isCollided) {
                    flag = false;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Turns the anchor about world up in steps of deltaRot from its current yaw and tests the
        /// preview at each step; with 90 that is four tries. deltaRot must be positive or the loop
        /// never ends. If no step is free, optimalAnchorAngle keeps the value passed in.
        /// </summary>
        public bool GetOptimalAnchorAngle(Transform anchorTrans, Transform buildTrans, Transform camTrans, ref Vector3 optimalAnchorAngle, int deltaRot) {
            bool canBeBuilded = false;
            Vector3 currPos = buildTrans.position;
            Quaternion currRot = buildTrans.rotation;
            Quaternion anchorRot = anchorTrans.rotation;
            
            float minDeltaAngle = Mathf.Infinity;
            
            for (int i = 0; i < 360; i += deltaRot) {
                MoveAnchorToPosition(anchorTrans, buildTrans);
                bool availVolume = CheckVolume();
                
                // DeltaAngle takes the shortest way round, so an anchor at 350 and a camera at 10
                // differ by 20, not 340. Strict less-than keeps the earliest step on ties.
                float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(anchorTrans.eulerAngles.y, camTrans.eulerAngles.y));
                
                if (availVolume && deltaAngle < minDeltaAngle) {
                    canBeBuilded = true;
                    minDeltaAngle = deltaAngle;
                    optimalAnchorAngle = anchorTrans.eulerAngles;
                }
                
                anchorTrans.eulerAngles += Vector3.up * deltaRot;
            }

            anchorTrans.rotation = anchorRot;
            buildTrans.position = currPos;
            buildTrans.rotation = currRot;
            
            return canBeBuilded;
        }
        
        public void MoveAnchorToPosition(Transform anchorTrans, Transform buildTrans) {
            buildTrans.position = anchorTrans.position + anchorTrans.TransformDirection(_offsetPos);
            buildTrans.eulerAngles = anchorTrans.eulerAngles + _offsetRot;
        }
    }
    
    [RequireComponent(typeof(Stability))]
    public class PreBuilding : MonoBehaviour
    {
        [SerializeField] private GameObject _nextBuildingLevel;
        [SerializeField] private float _buildDistance = 30f;
        [SerializeField] private float _buildWidth = 0.25f;
        
        [SerializeField] private int _deltaRot = 90;
        [SerializeField] private BuildParameters[] _builds;
        [SerializeField] private LayerMask _buildingLayers;

        
        private Transform _mainBuilder;
        private Stability _stability;
        private Transform _selfTrans;
        private RaycastHit _hit;

        private Collider[] _collider = new Collider[10];
        private Transform _parentTransform;
        private BuildParameters _actualBuild;
        
        private void Start() {
            _mainBuilder = FindObjectOfType<Building>().transform;
            _stability = GetComponent<Stability>();
        }
        
        private void OnEnable() {
            _selfTrans = transform;
        }

        private void OnDisable()
        {
            _selfTrans = null;
        }

        private void Update() {
            // Zeroed every frame and recomputed only once an anchor is found, so a floating
            // preview reports zero.
            _stability.SetStability(0);
            
            Transform camTrans = Camera.main.transform;
            Ray ray = new Ray(camTrans.position, camTrans.forward);
            // ~0 hits every layer, triggers included. Without a hit the preview floats at the full
            // build distance, unrotated.
            if (!Physics.Raycast(ray, out _hit, _buildDistance, ~0, QueryTriggerInteraction.Collide)) {
                MoveToNewPos(camTrans.position + camTrans.forward * _buildDistance, Quaternion.identity);
                return;
            }

            // If no entry matches, _actualBuild keeps the one from an earlier frame, or stays null
            // until the first match, and FindNearestAnchor then returns null.
            for (int i = 0; i < _builds.Length; i++)
            {
                if (!_builds[i].CheckAnchor(_hit.collider)) { continue; }
                _actualBuild = _builds[i];
                break;
            }
            
            Transform nearestAnchor = FindNearestAnchor(_hit, _actualBuild);
            
            if (nearestAnchor == null) {
                MoveToNewPos(_hit.point, Quaternion.identity);
                return;
            }

            _stability.CalculateStability(false);
          
            Vector3 optimalAnchorAngle = nearestAnchor.eulerAngles;
            // The returned flag is ignored because FindNearestAnchor only returns anchors for
            // which this same call succeeded. The anchor holds the winning angle just long enough
            // to place the preview, then is put back.
            _actualBuild.GetOptimalAnchorAngle(nearestAnchor, _selfTrans, camTrans, ref optimalAnchorAngle, _deltaRot);
            
            Vector3 currAnchorAngle = nearestAnchor.eulerAngles;
            nearestAnchor.eulerAngles = optimalAnchorAngle;
            
            _actualBuild.MoveAnchorToPosition(nearestAnchor, _selfTrans);
            
            nearestAnchor.eulerAngles = currAnchorAngle;
            _parentTransform = nearestAnchor.parent;

            // if built not available
            if (_stability.GetStability() < _stability.GetMinStability()) { return; }
            
            if (CustomInput.CustomButton.AllButtons1["Build"].GetButtonUp())
            {
                    Build();
            }
        }
        
        /// <summary>
        /// Sees at most 10 colliders within _buildWidth of the hit point. Among those carrying the
        /// anchor tag and having a free angle, the one whose position lies nearest the hit point
        /// wins, the earlier on ties.
        /// </summary>
        private Transform FindNearestAnchor(RaycastHit hit, BuildParameters build) {
            int cnt = Physics.OverlapSphereNonAlloc(hit.point, _buildWidth, _collider, _buildingLayers, QueryTriggerInteraction.Collide);
            float minDist = Mathf.Infinity;
            Transform optimalAnchor = null;
            for (int i = 0; i < cnt; i++) {
                var col = _collider[i];
                
                if(build == null || !build.CheckAnchor(col)) { continue; }
                
                Vector3 optimalAnchorAngle = col.transform.eulerAngles;
                bool isBuildAvailable = build.GetOptimalAnchorAngle(col.transform, _selfTrans, Camera.main.transform, ref optimalAnchorAngle, _deltaRot);

                if (!isBuildAvailable) { continue; }
                float dist = Vector3.Distance(col.transform.position, hit.point);
                
                if (dist >= minDist) { continue; }
                
                minDist = dist;
                optimalAnchor = col.transform;
            }
            
            return optimalAnchor;
        }

        private void MoveToNewPos(Vector3 newPos, Quaternion newRot) {
            _selfTrans.position = newPos;
            _selfTrans.rotation = newRot;
        }
        
        /// <summary>
        /// Created unparented, then parented with its world pose kept, and given the preview's
        /// stability.
        /// </summary>
        public void Build() {
            GameObject obj = Instantiate(_nextBuildingLevel);
            obj.transform.position = _selfTrans.position;
            obj.transform.rotation = _selfTrans.rotation;
            obj.transform.SetParent(_parentTransform);
            obj.GetComponent<Stability>().SetStability(_stability.GetStability());
            StartCoroutine(CalculateAfterFrame(obj));
        }

        private IEnumerator CalculateAfterFrame(GameObject nextBuilding) {
            // Resumes on the next frame. The coroutine runs on this preview, so disabling or
            // destroying the preview first cancels the stability recalculation and the save.
            yield return null;
            nextBuilding.GetComponentInParent<Building>().CalcStability();
            BuildManager.SaveBuilds();
        }
    }
}
