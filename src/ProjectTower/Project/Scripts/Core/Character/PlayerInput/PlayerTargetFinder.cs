/*
 * Picks an enemy for the player to lock on to while aiming is toggled on. Each frame it gathers
 * tagged colliders in a sphere around the head. It keeps the nearest one with an enabled animator
 * and navigation agent that is either within punch distance, or both in the view cone and not
 * blocked by a border layer. That target, or null, goes to PlayerInput as the look-at target.
 */
using GALMEZA;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.InputSpace
{
    [RequireComponent(typeof(PlayerInput))]
    [RequireComponent(typeof(Animator))]
    public class PlayerTargetFinder : MonoBehaviour
    {
        [SerializeField] private LayerMask _enemyLayers;
        [SerializeField] private LayerMask _borderLayers;

        [SerializeField] private float _radius = 20f;
        [SerializeField] private float _inFOVAngle = 90f;

        [SerializeField] private string _targetTag = "Enemy";
        [SerializeField] private string _aimingButtonName = "Aiming";

        [SerializeField] private float _punchDistance = 2.5f;

        /// <summary>
        /// A reused overlap buffer; when more than 100 colliders are in range, the rest are not
        /// seen.
        /// </summary>
        private Collider[] _dirtyObjects = new Collider[100];
        private bool _isActive;

        private Transform _headTrans;
        private Transform _targetTrans;

        private PlayerInput _playerInput;

        public bool IsActive()
        {
            return _isActive;
        }

        public Transform GetTargetTrans()
        {
            return _targetTrans;
        }

        private void Start()
        {
            _headTrans = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
            _playerInput = GetComponent<PlayerInput>();
        }

        private void Update()
        {
            if(CustomInput.CustomButton.AllButtons1[_aimingButtonName].GetButtonDown())
            {
                // Each press of the aiming button switches lock-on on or off.
                _isActive = !_isActive;
            }

            // Cleared every frame, so turning aiming off also clears the look-at target in
            // PlayerInput.
            _targetTrans = null;
            if (_isActive)
            {
                List<Transform> targetsTrans = GetTargetsTrans();
                _targetTrans = GetCorrectTarget(targetsTrans);
            }
            _playerInput.SetLookAtTarget(_targetTrans);
        }

        private List<Transform> GetTargetsTrans()
        {
            int objlen = Physics.OverlapSphereNonAlloc(_headTrans.position, _radius,
                _dirtyObjects, _enemyLayers, QueryTriggerInteraction.Ignore);

            List<Transform> outcome = new List<Transform>();

            for (int i = 0; i < objlen; i++)
            {
                if(!_dirtyObjects[i].CompareTag(_targetTag))
                {
                    continue;
                }
                outcome.Add(_dirtyObjects[i].transform);
            }

            return outcome;
        }

        private Transform GetCorrectTarget(List<Transform> targetList)
        {
            Transform correctTarget = null;
            float correctMagnit = float.PositiveInfinity;

            for (int i = 0; i < targetList.Count; i++)
            {
                Debug.DrawLine(targetList[i].position, targetList[i].position + Vector3.up * 3, Color.green);

                var anim = targetList[i].GetComponent<Animator>();

                if(anim == null || anim.enabled == false ||
                    targetList[i].GetComponent<NavMeshAgent>().enabled == false)
                {
                    continue;
                }

                // Humanoids are aimed at by their chest bone and other characters by their root
                // transform.
                var target = anim.isHuman ? anim.GetBoneTransform(HumanBodyBones.Chest) : anim.transform;

                Vector3 direction = target.position - _headTrans.position;
                float distance = direction.magnitude;
                Vector3 normDirection = direction / distance;

                // Anything not nearer than the current best is skipped before the view-cone test
                // and the raycast. The result is the nearest target that passes every check.
                if (distance >= correctMagnit)
                {
                    continue;
                }

                // Targets within punch distance count even outside the view cone, e.g. an enemy 2
                // units behind the player with the default 2.5.
                if (!GALMEZA.InFOV.IsInFOVInAngles(_headTrans, target, _inFOVAngle) && distance > _punchDistance)
                {
                    continue;
                }

                var ray = new Ray(_headTrans.position, normDirection);
                RaycastHit hit = new RaycastHit();

                Debug.DrawLine(ray.origin, ray.origin + ray.direction * distance, Color.red);
                // A border hit between head and target rejects the target only beyond punch
                // distance, so close enemies stay selectable even with a border collider in the
                // way.
                if (Physics.Raycast(ray, out hit, distance, _borderLayers, QueryTriggerInteraction.Ignore))
                {
                    if(distance > _punchDistance)
                    {
                        continue;
                    }
                }

                correctTarget = target;
                correctMagnit = distance;
            }
            return correctTarget;
        }
    }
}
