/*
 * Each frame the harvester keeps one current target or picks a new one, walks the player to it,
 * then runs it. A new target is searched for when the current one is lost, disabled or no longer
 * harvestable. The search covers the registered Default interactions and takes the nearest
 * harvestable one inside _searchRadius. The player moves on the horizontal plane toward the
 * target, looking at it, until within _interactDistance. After that the target's Run is called at
 * most once per _runDelay seconds. PlayerInput and the player transform are resolved once, on the
 * first enable.
 */
using Core.Environments;
using Core.Interactions;
using Core.Interactions.Concrete;
using UnityEngine;

namespace Core.Character.InputSpace
{
    /// <summary>
    /// Автосбор: пока включён, игрок сам идёт к ближайшему дереву или предмету на острове,
    /// который может добыть, и добывает его.
    /// </summary>
    public class PlayerAutoHarvester : MonoBehaviour
    {
        /// <summary>
        /// Compared squared against strict distance: 20 gives a limit of 400, so an object exactly
        /// 20 away is skipped.
        /// </summary>
        [SerializeField] private float _searchRadius = 20f;
        /// <summary>
        /// Measured on XZ only, so a height difference never keeps the player out of reach.
        /// </summary>
        [SerializeField] private float _interactDistance = 2f;
        [SerializeField] private float _moveSpeed = 3f;
        /// <summary>
        /// Minimum seconds between two Run calls while the player stays in reach.
        /// </summary>
        [SerializeField] private float _runDelay = 1f;

        private PlayerInput _playerInput;
        private Transform _playerTrans;
        private AbstractInteraction _target;
        private float _nextRunTime;

        private void OnEnable()
        {
            // Resolved only once; if no PlayerInput is found in the parents, reading its transform
            // throws.
            if (_playerInput == null)
            {
                _playerInput = GetComponentInParent<PlayerInput>();
                _playerTrans = _playerInput.transform;
            }
        }

        private void OnDisable()
        {
            if (_target != null)
            {
                _playerInput.SetLookAtTarget(null);
            }

            _target = null;
        }

        private void Update()
        {
            // A target is dropped, for example, once its remaining chop count reaches zero.
            if (_target == null || !_target.isActiveAndEnabled || !CanHarvest(_target))
            {
                _target = FindTarget();
                if (_target == null)
                {
                    _playerInput.SetLookAtTarget(null);
                    return;
                }
            }

            Vector3 delta = _target.transform.position - _playerTrans.position;
            delta.y = 0;
            // Example: reach 2 gives threshold 4; delta (1.5, 0, 1.5) has squared length 4.5, so
            // the player keeps walking.
            if (delta.sqrMagnitude > _interactDistance * _interactDistance)
            {
                _playerInput.SetLookAtTarget(_target.transform);
                // Speed is in units per second, independent of frame rate.
                _playerTrans.position += delta.normalized * (_moveSpeed * Time.deltaTime);
                return;
            }

            // _nextRunTime starts at 0, so the first Run in reach happens at once.
            if (Time.time < _nextRunTime)
            {
                return;
            }

            _nextRunTime = Time.time + _runDelay;
            _target.Run(_playerTrans.gameObject);
        }

        private AbstractInteraction FindTarget()
        {
            AbstractInteraction nearest = null;
            float minSqrDistance = _searchRadius * _searchRadius;

            foreach (var interaction in AbstractInteraction.Interactions[(int)InteractionType.Default].Values)
            {
                if (!interaction.isActiveAndEnabled || !CanHarvest(interaction))
                {
                    continue;
                }

                float sqrDistance = Vector3.SqrMagnitude(interaction.transform.position - _playerTrans.position);
                // With >= an equally distant later candidate never replaces the first one found.
                if (sqrDistance >= minSqrDistance)
                {
                    continue;
                }

                minSqrDistance = sqrDistance;
                nearest = interaction;
            }

            return nearest;
        }

        private static bool CanHarvest(AbstractInteraction interaction)
        {
            var chop = interaction as ChopInteraction;
            // Only chop and pickup interactions qualify.
            if (chop == null && !(interaction is PickupInteraction))
            {
                return false;
            }

            var islandObject = interaction.GetComponent<InteractableIslandObject>();
            if (islandObject == null || islandObject.GetRemainingChopCount() <= 0)
            {
                return false;
            }

            // Pickups pass without the CanChop check.
            return interaction.CanBeDroppedInInventory() && (chop == null || chop.CanChop(true));
        }
    }
}
