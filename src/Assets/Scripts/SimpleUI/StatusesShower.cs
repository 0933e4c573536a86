/*
 * Watches how long the owner has gone without server contact. It shows a warning past one
 * threshold and reloads the game past a larger one. Until Init supplies an owner, Update does
 * nothing.
 */
using ConcreteSharedLogic.src;
using Core;
using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// Состояние связи с сервером (только онлайн-режим): без связи дольше TimeToShowWarningWirhoutInternet секунд
    /// показывает предупреждение, дольше TimeToRestartWithoutInternet — перезапускает игру.
    /// </summary>
    public class StatusesShower : SingletonMonoBehaviour<StatusesShower>
    {
        [SerializeField] private GameObject _noInternetWarning;

        private UnitySharedLogic _owner;

        public void Init(UnitySharedLogic owner)
        {
            _owner = owner;
        }

        private void Update()
        {
            if (_owner == null)
            {
                return;
            }

            // The restart check comes first, so past the restart threshold the game reloads
            // instead of only updating the warning.
            if (_owner.WithoutInternetTime > UnitySharedLogic.TimeToRestartWithoutInternet)
            {
                SceneLoader.FullReload();
                return;
            }

            // Evaluated every frame, so the warning hides again once the time falls back under the
            // threshold.
            _noInternetWarning.SetActive(_owner.WithoutInternetTime > UnitySharedLogic.TimeToShowWarningWirhoutInternet);
        }
    }
}
