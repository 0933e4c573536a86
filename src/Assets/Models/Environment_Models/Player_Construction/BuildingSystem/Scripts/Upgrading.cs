/*
 * Replaces a building piece with its next-level prefab. UpgradeBuild can also be run from the
 * inspector context menu. It starts a coroutine that spawns the new object and places it under the
 * same parent with the same local pose. The coroutine then copies this piece's stability onto the
 * new object, moves the supported child pieces across and finally destroys this piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Building
{
    public class Upgrading : MonoBehaviour
    {
        [SerializeField] private GameObject _nextLevelObject;

        private GameObject _nextLevelObjectTemp;

        [ContextMenu("UpgradeBuild")]
        public void UpgradeBuild()
        {
            StartCoroutine(BuildUpgrading());
        }

        IEnumerator BuildUpgrading()
        {
            // Waits for placement to finish, including its frame yields, before copying state.
            yield return StartCoroutine(PlaceNextLevelObject());

            Stability nextLevelStabilityScript = _nextLevelObjectTemp.GetComponent<Stability>();
            Stability tempStabilityScript = GetComponent<Stability>();

            nextLevelStabilityScript.SetStability(tempStabilityScript.GetStability());

            ReplaceChildren();

            Destroy(gameObject);
        }

        IEnumerator PlaceNextLevelObject()
        {
            _nextLevelObjectTemp = Instantiate(_nextLevelObject);

            // The new object gets one frame before it is positioned, by which time its Start
            // methods have run.
            yield return null;

            _nextLevelObjectTemp.transform.SetParent(transform.parent);
            _nextLevelObjectTemp.transform.localPosition = transform.localPosition;
            _nextLevelObjectTemp.transform.localRotation = transform.localRotation;

            yield return null;
        }

        private void ReplaceChildren()
        {
            // Children are gathered first because reparenting inside the index loop would shift
            // the remaining indices and skip pieces; only direct children with a Stability
            // component are moved.
            List<Transform> children = new List<Transform>();

            for (int i = 0; i < transform.childCount; i++)
            {
                Stability tempStability =
                    transform.GetChild(i).GetComponent<Stability>();

                if (tempStability == null)
                {
                    continue;
                }

                children.Add(tempStability.transform);
            }

            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetParent(_nextLevelObjectTemp.transform);
            }
        }
    }
}
