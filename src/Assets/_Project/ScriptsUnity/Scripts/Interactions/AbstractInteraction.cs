/*
 * Base for selectable world objects. Each enabled instance registers itself in a static registry
 * keyed by its interaction type and transform, and it unregisters when disabled. Selection tints
 * every outline-capable material collected from its child renderers and records the instance in a
 * static field. Subclasses supply Run. They must set _interactionType before the base OnEnable
 * runs, because the same value is used both to add the registry entry and later to remove it.
 */
using System;
using System.Collections.Generic;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
#pragma warning disable IDE0019
#pragma warning disable IDE0004

namespace Core.Interactions
{
    public  abstract class AbstractInteraction : MonoBehaviour, IInteractiveObject
    {
        public IconInteractionType _currentIconInteraction;

        protected InteractionType _interactionType;
        protected EquipmentModule _equipModule;
        protected List<Material> _materialOutline = new List<Material>();
        private static Dictionary<int, Dictionary<Transform, AbstractInteraction>> _interactions;

        public static AbstractInteraction CurrentSelected;

        /// <summary>
        /// Lazily builds one inner dictionary per InteractionType value, keyed by the enum's int,
        /// so a lookup for any declared type finds a dictionary.
        /// </summary>
        public static Dictionary<int, Dictionary<Transform, AbstractInteraction>> Interactions
        {
            get
            {
                if (_interactions == null)
                {
                    _interactions = new Dictionary<int, Dictionary<Transform, AbstractInteraction>>();
                    foreach (var interactionType in Enum.GetValues(typeof(InteractionType)))
                    {
                        _interactions.Add((int)interactionType, new Dictionary<Transform, AbstractInteraction>());
                    }
                }

                return _interactions;
            }
        }

        private InteractableIslandObject _interactableIslandObject;

        private void Start()
        {
            var anim = GetComponent<Animator>();
            if (anim != null)
            {
                var col = gameObject.AddComponent<BoxCollider>();
            }

            _equipModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                .Get<EquipmentModule>();
            _interactableIslandObject = GetComponent<InteractableIslandObject>();
        }

        public bool CanBeDroppedInInventory()
        {
            // Objects without an InteractableIslandObject can always be dropped.
            return _interactableIslandObject == null || _interactableIslandObject.CanDropBePickuped();
        }

        public virtual void OnEnable()
        {
            RecalcRenderers();
            // Dictionary.Add throws if this transform is already registered under the same type,
            // which happens when two components on one GameObject share an interaction type.
            Interactions[(int)_interactionType].Add(transform, this);
        }

        private void OnDisable()
        {
            Interactions[(int) _interactionType].Remove(transform);
            SetSelected(false);
        }

        public void RecalcRenderers()
        {
            _materialOutline = new List<Material>();

            var rend = GetComponentsInChildren<Renderer>(true);
            for (var i = 0; i < rend.Length; i++)
            {
                // The property check reads sharedMaterial, but the stored value is .material,
                // which gives each renderer its own material instance, so outline changes do not
                // reach other objects sharing it. Only each renderer's first material is
                // considered, and inactive children are included.
                if (rend[i].sharedMaterial && rend[i].sharedMaterial.HasProperty("_outlineColor"))
                {
                    _materialOutline.Add(rend[i].material);
                }
            }
        }

        public virtual void SetSelected(bool isSelected)
        {
            foreach (var mat in _materialOutline)
            {
                mat.SetColor("_outlineColor", !isSelected ? Color.black : new Color(0.30859375f, 0.96875f, 0.375f, 0));
            }

            CurrentSelected = !isSelected ? null : this;
        }

        public virtual bool CanInteract(InteractionType interactionType)
        {
            return _interactionType == interactionType;
        }

        public abstract void Run(GameObject interactor);
    }
}
