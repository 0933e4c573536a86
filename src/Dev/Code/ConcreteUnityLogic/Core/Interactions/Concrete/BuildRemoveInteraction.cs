/*
 * Deletes a placed building through the interaction system. SetSelected picks the first BuildItem
 * definition whose level matches this BuildUnit and whose type matches the serialized _buildType,
 * then fills the delete panel taken from BuildingShower with that item's icon and name, or with a
 * "not selected" text. Run refuses removal while any FurnUnit child exists, reports analytics when
 * a definition was matched, calls IRemovable.Remove and then saves builds two frames later.
 */
using Core.Building;
using Core.Interactions;
using UI.PlayerControls;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Object = UnityEngine.Object;

namespace Core.Interactions.Concrete
{
    public class BuildRemoveInteraction : AbstractInteraction
    {
        [SerializeField]
        private BuildType _buildType;
        
        private BuildItem _buildItem;
        private DeleteUnitUI _deleteUnitUI;

        public BuildRemoveInteraction()
        {
        }

        public override void OnEnable()
        {
            _interactionType = InteractionType.Destroy;
            base.OnEnable();
            _deleteUnitUI = FindObjectOfType<BuildingShower>().DeleteUI;
        }

        public override void Run(GameObject interactor)
        {
            // Passing true includes inactive children, so even hidden furniture blocks removal.
            FurnUnit furn = GetComponentInChildren<FurnUnit>(true);

            if (furn != null)
            {
                HUDView.Notify(GameLocalization.Localize(GameLocalization.Localize("buildingUI_CantRemoveBuild")), null);
                return;
            }

            var removable = GetComponent<IRemovable>();

            if (removable == null)
                return;

            // Set only in SetSelected; when null the analytics call is skipped but removal still
            // happens.
            if (_buildItem != null)
            {
                AnalManager.OnRemove(_buildItem.Id,  UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
            }

            removable.Remove();
            // The coroutine runs on the scene's Building, so it keeps going even if Remove
            // disables or destroys this object.
            FindObjectOfType<Core.Building.Building>().StartCoroutine(SaveAfterFrame());
        }

        IEnumerator SaveAfterFrame()
        {
            // Waiting two frames lets changes that take effect at end of frame apply before the
            // save.
            yield return null;
            yield return null; 
            BuildManager.SaveBuilds();
        }
        
        public override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            // Cleared first so a match from an earlier selection is never reused.
            _buildItem = null;
            var builds = Definitions.GetAll<BuildItem>();
            var buildUnit = GetComponent<BuildUnit>();

            // The first match wins: with definitions (level 2, Wall), (level 2, Tower) and the
            // unit at level 2 with _buildType Tower, the second is chosen.
            for (int i = 0; i < builds.Count; i++)
            {
                if (builds[i].Level != buildUnit.GetLevel())
                    continue;

                if (builds[i].BuildType != _buildType)
                    continue;

                _buildItem = builds[i];
                break;
            }

            if (_deleteUnitUI != null && isSelected && _buildItem != null)
            {
                _deleteUnitUI.Init(_buildItem.LoadIcon(), GameLocalization.Localize(_buildItem.GetNameKey()));
            }
            else if (_deleteUnitUI != null)
            {
                _deleteUnitUI.Init(null,  GameLocalization.Localize("delete_object_not_selected_key"));
            }
        }
    }
}
