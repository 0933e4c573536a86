/*
 * Build mode: SetStartBuild clears any old ghosts and puts a fresh copy of the start ghost under
 * this object. The static SaveBuilds collects every placed piece under the scene's Building and
 * gives BuildModule one container per piece. Each container holds the piece's local position and
 * rotation, stability, ID, parent ID and level.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Режим строительства: держит призрак постройки (PreBuilding) и сохраняет
    /// поставленные части постройки в BuildModule.
    /// </summary>
    public class BuildManager : MonoBehaviour
    {
        [SerializeField] private PreBuilding _startPreBuilding;

        /// <summary>
        /// Показывает призрак начальной постройки.
        /// </summary>
        public void SetStartBuild()
        {
            // Clearing first keeps repeated calls from stacking ghosts.
            RemoveAll();
            Instantiate(_startPreBuilding, transform);
        }

        /// <summary>
        /// Убирает все призраки построек.
        /// </summary>
        public void RemoveAll()
        {
            // The true argument includes inactive ghosts; Destroy only takes effect at the end of
            // the frame.
            foreach (var preBuilding in GetComponentsInChildren<PreBuilding>(true))
            {
                Destroy(preBuilding.gameObject);
            }
        }

        /// <summary>
        /// Записывает все поставленные части постройки в BuildModule.
        /// </summary>
        public static void SaveBuilds()
        {
            var building = FindObjectOfType<Building>();
            // With no Building in the scene nothing is written, so BuildModule keeps whatever
            // containers it had.
            if (building == null)
            {
                return;
            }

            // Ghost pieces are left out, so only placed parts are saved.
            var stabilities = building.GetComponentsInChildren<Stability>().Where(s => !s.GetIsPreBuild()).ToArray();

            // У каждой части свой номер: новая часть с уже занятым номером (номер её префаба) получает следующий.
            var ids = new HashSet<int>();
            foreach (var stability in stabilities)
            {
                if (!ids.Add(stability.GetBuildID()))
                {
                    // Max runs over all pieces, the current one included: for IDs 0, 1, 1 the
                    // second 1 becomes 2. That ID is then reserved, so a later duplicate of 1 gets
                    // 3.
                    stability.SetBuildID(stabilities.Max(s => s.GetBuildID()) + 1);
                    ids.Add(stability.GetBuildID());
                }
            }

            var containers = new List<BuildContainer>();
            foreach (var stability in stabilities)
            {
                var selfTrans = stability.transform;
                // A parent that is not a piece, such as the Building root, gives -1, which
                // Building.Start maps back to its own transform when restoring.
                var parentStability = selfTrans.parent != null ? selfTrans.parent.GetComponent<Stability>() : null;
                // A piece without a BuildUnit is saved at level 0.
                var buildUnit = stability.GetComponent<BuildUnit>();

                containers.Add(new BuildContainer
                {
                    LocalPositionX = selfTrans.localPosition.x,
                    LocalPositionY = selfTrans.localPosition.y,
                    LocalPositionZ = selfTrans.localPosition.z,
                    Stability = stability.GetStability(),
                    BuildID = stability.GetBuildID(),
                    BuildParentID = parentStability != null ? parentStability.GetBuildID() : -1,
                    LocalRotationX = selfTrans.localEulerAngles.x,
                    LocalRotationY = selfTrans.localEulerAngles.y,
                    LocalRotationZ = selfTrans.localEulerAngles.z,
                    Level = buildUnit != null ? buildUnit.GetLevel() : 0
                });
            }

            UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().SetContainers(containers.ToArray());
        }
    }
}
