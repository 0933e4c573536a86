/*
 * Computes how well a placed building piece is supported and keeps the build hierarchy in step
 * with it. CalculateStability probes outward from anchor points for neighbouring pieces, inherits
 * a fraction of the strongest neighbour's stability and becomes its child. Support therefore forms
 * a tree rooted at immortal pieces. Remove detaches a piece, re-evaluates everything that hung
 * beneath it and destroys pieces that fall below their minimum. Other code reads and writes the
 * value through the getters and SetStability.
 */
using UnityEngine;

namespace Core.Building
{
    public class Stability : MonoBehaviour
    {
        [SerializeField] private string _path;
        [SerializeField] private float _minStability = 15;
        [SerializeField] private float _stabilityGain = 0.5f;
        [SerializeField] private int _buildID;
        [SerializeField] private bool _isImmortal;
        [SerializeField] private bool _isPrebuild;
        [SerializeField] private float _rayLength = 0.25f;

        [SerializeField] private LayerMask _buildingLayers;

        [SerializeField] private Transform[] _anchorTrans;
        [SerializeField] private Vector3[] _stabilityDirections;

        [SerializeField] private float _stability;
        [SerializeField] private Transform _parentTrans;

        private Transform _mainBuilder;

        private void Start()
        {
            _mainBuilder = FindObjectOfType<Building>().transform;
            var colliders = GetComponentsInChildren<Collider>(true);

            foreach (var tempCollider in colliders)
            {
                tempCollider.enabled = false;
                tempCollider.enabled = true;
            }
        }

        /// <summary>
        /// Stability decays with distance from an immortal piece. With gain 0.5, a piece resting on
        /// an immortal one gets 50, the next 25 and the next 12.5. That last value is under the
        /// default minimum of 15, so the piece is destroyed when destroyIfLowStability is true.
        /// </summary>
        public void CalculateStability(bool destroyIfLowStability)
        {
            // Immortal pieces keep their current parent and always report 100.
            if (_isImmortal)
            {
                _parentTrans = transform.parent;
                _stability = 100;

                return;
            }

            _stability = 0;
            _parentTrans = null;
            // Starting below any real value lets the first valid neighbour be accepted even at
            // stability 0; with no neighbour, the piece ends at 0 with no parent.
            var tempStability = float.NegativeInfinity;

            for (int i = 0; i < _anchorTrans.Length; i++)
            {
                for (int x = 0; x < _stabilityDirections.Length; x++)
                {
                    // Directions are in each anchor's local space, so the probes turn with the
                    // piece.
                    Ray ray = new Ray(_anchorTrans[i].position, _anchorTrans[i].TransformDirection(_stabilityDirections[x]));

                    Debug.DrawLine(ray.origin, ray.origin + ray.direction * _rayLength, Color.white);

                    RaycastHit[] hitMultiple;
                    hitMultiple = Physics.RaycastAll(ray, _rayLength, _buildingLayers, QueryTriggerInteraction.Ignore);

                    for (int j = 0; j < hitMultiple.Length; j++)
                    {
                        Stability tempComponent = hitMultiple[j].transform.GetComponent<Stability>();

                        if (tempComponent == null)
                        {
                            continue;
                        }

                        if (tempComponent == this)
                        {
                            continue;
                        }

                        if (tempComponent.GetIsPreBuild())
                        {
                            continue;
                        }

                        // Ties replace the earlier pick, so among equal neighbours the last hit
                        // found wins.
                        if (tempComponent.GetStability() < tempStability)
                        {
                            continue;
                        }

                        tempStability = tempComponent.GetStability();
                        _parentTrans = tempComponent.transform;
                        _stability = tempStability * _stabilityGain;
                    }
                }
            }

            // Prebuild pieces compute a value but are never reparented.
            if (!_isPrebuild)
            {
                transform.SetParent(_parentTrans);
            }

            if (destroyIfLowStability)
            {
                DestroyIfLowStability();
            }
        }

        public void DestroyIfLowStability()
        {
            if (_stability < _minStability)
            {
                GetComponent<Destroying>().Destroy();
            }
        }

        public float GetStability()
        {
            return _stability;
        }

        public float GetMinStability()
        {
            return _minStability;
        }

        public void SetStability(float value)
        {
            _stability = value;
        }

        public bool GetIsPreBuild()
        {
            return _isPrebuild;
        }

        public Transform GetParent()
        {
            return _parentTrans;
        }

        /// <summary>
        /// The descendants are collected before detaching; the list includes this piece, which both
        /// loops skip.
        /// </summary>
        public void Remove()
        {
            var allStabilityScripts = transform.GetComponentsInChildren<Stability>();
            _stability = 0;

            transform.SetParent(null);

            //First calc stability of children
            foreach (Stability stabilityScript in allStabilityScripts)
            {
                // The full recalculation pass is repeated once per collected piece, so a change
                // can travel along a whole chain of pieces whatever order they were collected in.
                foreach (Stability innerStabilityScript in allStabilityScripts)
                {
                    if (innerStabilityScript != this)
                        innerStabilityScript.CalculateStability(false);
                }
            }

            // Then destroy children
            foreach (Stability stabilityScript in allStabilityScripts)
            {
                // Destruction runs as a separate pass after all recalculation, so every check uses
                // the final values.
                if (stabilityScript != this)
                    stabilityScript.DestroyIfLowStability();
            }
        }

        public string GetPath()
        {
            return _path;
        }

        public void SetBuildID(int ID)
        {
            _buildID = ID;
        }

        public int GetBuildID()
        {
            return _buildID;
        }
    }
}
