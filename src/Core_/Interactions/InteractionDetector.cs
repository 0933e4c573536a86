/*
 * Finds what the player is aiming at and drives selection and input for one interaction type. Each
 * LateUpdate casts a ray from the first camera along its forward axis and looks up the hit
 * transform in AbstractInteraction.Interactions for the current type. When the hit changes, it
 * fires the lost and catch events and toggles SetSelected on the old and new interactions. It then
 * runs the hovered interaction when that type's button fires. SetInteractionType deselects the
 * current selection before switching types.
 */
using System;
using Core.Building;
using Core.Interactions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.Interactions
{
[Serializable]
    public class InterectiveObjectEvent : UnityEvent<IInteractiveObject>
    {
    }
    public class InteractionDetector : MonoBehaviour
    {
        /// <summary>
        /// Both events can be invoked with null when the transform has no interaction of the
        /// current type.
        /// </summary>
        public InterectiveObjectEvent OnInterectionCatch;
        public InterectiveObjectEvent OnInterectionLost;
        
        [SerializeField]
        private InteractionType _interactionType;

        [SerializeField]
        private LayerMask _castLayers;
        [SerializeField]
        private float _castRadius = 1;
        [SerializeField]
        private float _castDistance = 4;

        private Transform _playerCameraTrans;
        private Transform _selfTrans;
        private Transform _oldInterTrans;

        public void SetInteractionType(InteractionType interactionType)
        {
            if (_interactionType == interactionType)
                return;

            if (AbstractInteraction.CurrentSelected == null)
            {
                _interactionType = interactionType;
                return;
            }
            AbstractInteraction.CurrentSelected.SetSelected(false);
            _interactionType = interactionType;
        }

        private void Start()
        {
            // Uses the first entry of Camera.allCameras, which lists enabled cameras; this must be
            // the player's view for the aim to match the screen.
            _playerCameraTrans = UnityEngine.Camera.allCameras[0].transform;
            _selfTrans = transform;
        }

        private void LateUpdate()
        {
            Ray ray = new Ray(_playerCameraTrans.position, _playerCameraTrans.forward);
            RaycastHit hit = new RaycastHit();

            Transform hitedInteractionTrans = null;

            // Trigger colliders are ignored. hit.transform is the rigidbody's transform when the
            // collider has one, so that transform is the key the lookup needs.
            if (Physics.Raycast(ray, out hit, _castDistance, _castLayers, QueryTriggerInteraction.Ignore))
            {
                hitedInteractionTrans = hit.transform;
            }

            // Selection work happens only on frames where the target changes. For example, turning
            // from an object to empty space fires lost for that object and nothing else.
            if (_oldInterTrans != hitedInteractionTrans)
            {
                if (_oldInterTrans != null)
                {
                    // Interactions is indexed first by the enum's integer value and then by
                    // transform; a transform without an entry yields null.
                    var interaction = AbstractInteraction.Interactions[(int)_interactionType]
                        .ContainsKey(_oldInterTrans)
                        ? AbstractInteraction.Interactions[(int)_interactionType][_oldInterTrans]
                        : null;

                    OnInterectionLost.Invoke(interaction);
                    if (interaction != null)
                        interaction.SetSelected(false);
                }

                if (hitedInteractionTrans != null)
                {
                    var interaction = AbstractInteraction.Interactions[(int)_interactionType]
                        .ContainsKey(hitedInteractionTrans)
                        ? AbstractInteraction.Interactions[(int)_interactionType][hitedInteractionTrans]
                        : null;

                    OnInterectionCatch.Invoke(interaction);
                    if (interaction != null)
                        interaction.SetSelected(true);
                }
            }
            
            // Stored even when null, so looking away and back at the same object counts as a new
            // catch.
            _oldInterTrans = hitedInteractionTrans;

            if (hitedInteractionTrans == null)
            {
                return;
            }

            AbstractInteraction hitedAbstractInteraction = (AbstractInteraction.Interactions[(int)_interactionType]
                .ContainsKey(hitedInteractionTrans))
                ? (AbstractInteraction.Interactions[(int)_interactionType][hitedInteractionTrans])
                : null;

            if (hitedAbstractInteraction == null)
            {
                return;
            }

            switch (_interactionType)
            {
                case InteractionType.Default:
                {
                    if (CustomInput.CustomButton.AllButtons1["Interact"].GetButtonDown())
                    {
                        // A Default interaction is refused with a full-inventory notice when the
                        // object reports it can't go into the inventory.
                        if (!hitedAbstractInteraction.CanBeDroppedInInventory())
                        {
                            UI.PlayerControls.HUDView.Notify(GameLocalization.Localize("full_inventory_key"));
                            return;
                        }
                        hitedAbstractInteraction.Run(gameObject);
                    }
                    break;
                }
                case InteractionType.Upgrade:
                {
                    // Upgrade and Destroy fire on button release, while Default fires on button
                    // press.
                    if (CustomInput.CustomButton.AllButtons1["Build"].GetButtonUp())
                    {
                        hitedAbstractInteraction.Run(gameObject);
                    }
                    break;
                }
                case InteractionType.Destroy:
                {
                    if (CustomInput.CustomButton.AllButtons1["Delete"].GetButtonUp())
                    {
                        hitedAbstractInteraction.Run(gameObject);
                    }
                    break;
                }
                default:
                    // Any other interaction type throws here, so a new enum value needs its own
                    // case.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
