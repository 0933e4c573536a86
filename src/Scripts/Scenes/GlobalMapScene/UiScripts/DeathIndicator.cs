/*
 * Shows a screen-space marker with a countdown over the island where the corpse lies, plus a
 * shared world pointer there, while the island objects module reports death info with time left.
 * Update polls the module every frame. When there is no info or the timer has run out, it hides
 * the content, returns to its original parent and removes the pointer. Otherwise it updates the
 * timer and follows the island on screen.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using TMPro;

namespace Core.GlobalMap
{
    public class DeathIndicator : MonoBehaviour
    {
        [SerializeField]
        private GameObject _content;

        [SerializeField]
        private TextMeshProUGUI _timer;
        [SerializeField]
        private Sprite _deathIcon;

        /// <summary>
        /// Static, so every instance shares it. It is created when first needed and removed once
        /// the death info clears.
        /// </summary>
        public static GlobalMapObjectPointer Pointer { get; private set; }

        private IslandObjectsModule _islandObjectsModule;

        [SerializeField]
        private Vector3 _offset;

        private float _scaleFactor;
        private Transform _parent;


        private Transform _followTransform;

        void Start()
        {
            // The canvas scale is cached so that _offset, given in canvas units, is converted to
            // screen pixels when positioning.
            _scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            _parent = transform.parent;
        }

        void Update()
        {
            // The module is fetched lazily on the first Update.
            if (_islandObjectsModule == null) _islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();

            var dieInfo = _islandObjectsModule.GetDieInfo();
            if (dieInfo == null || _islandObjectsModule.GetSecondsForCorpAlive() <= 0)
            {
                _content.SetActive(false);
                transform.SetParent(_parent);
                _followTransform = null;
                if (Pointer != null)
                {
                    Pointer.Remove();
                    Pointer = null;
                }
                return;
            }

            _content.SetActive(true);
            // The home location shows an infinity sign. Any other island shows minutes, a colon,
            // and seconds padded to two digits.
            _timer.text = dieInfo.IslandName == "HomeLocation" ? "∞" : $"{_islandObjectsModule.GetSecondsForCorpAlive() / 60}:{(_islandObjectsModule.GetSecondsForCorpAlive() % 60).ToString("00")}";

            if (_followTransform == null)
            {
                // The scene name from the death info is mapped to an island name before
                // TravelManager looks up the island object.
                _followTransform = TravelManager.instance.GetIslandByName(AreaIsland.SceneNamesToIslandMap[dieInfo.IslandName]).transform;
            }
            if (Pointer == null)
            {
                Pointer = GlobalMapObjectPointer.Get();
                Pointer.SetPointer(TravelManager.instance.GetIslandByName(AreaIsland.SceneNamesToIslandMap[dieInfo.IslandName]).transform, _deathIcon, new Vector3(0,3f, 0));
            }

            if(_followTransform != null)
            {
                // Screen position of the island plus the scaled offset, recomputed every frame so
                // the marker follows camera movement.
                transform.position = Camera.main.WorldToScreenPoint(_followTransform.position) + _offset * _scaleFactor;
            }
        }
    }
}
