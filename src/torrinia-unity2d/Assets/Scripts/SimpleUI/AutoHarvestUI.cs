/*
 * Lets a button toggle the player's auto-harvester and spins an indicator image while the
 * harvester is on. Each time this object is enabled, a coroutine polls for the player. Update does
 * nothing until the harvester has been found.
 */
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions;
using CustomInput;
using JetBrains.Annotations;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;
using Core.Character;
using Core.Character.InputSpace;

namespace SimpleUI
{
    public class AutoHarvestUI : MonoBehaviour
    {
        [SerializeField] private Transform _rotationImage;
        [SerializeField] private float _rotationSpeed = 3;
        
        private PlayerAutoHarvester _playerHarvester;

        private void OnEnable()
        {
            StartCoroutine(Init());
        }

        private void Start()
        {
            
        }

        

        IEnumerator Init()
        {
            while (_playerHarvester == null)
            {
                // The wait comes before the search, so the first lookup happens one frame after
                // enabling.
                yield return null;

                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player != null)
                {
                    // Passing true also finds a harvester on an inactive child.
                    _playerHarvester = player.GetComponentInChildren<PlayerAutoHarvester>(true);
                }
            }
        }

        private void Update()
        {
            if (_playerHarvester == null) return;

            if (CustomButton.AllButtons1["AutoHarvest"].GetButtonUp())
            {
                // Toggles on button release, so holding the button does not flip the harvester
                // repeatedly.
                _playerHarvester.enabled = !_playerHarvester.enabled;
            }

            if (!_playerHarvester.enabled) return;

            // The angle grows by _rotationSpeed degrees per second about the Z axis; at 3 and 60
            // frames per second, that is 0.05 degrees each frame.
            _rotationImage.localRotation *= Quaternion.Euler(Vector3.forward * (_rotationSpeed * Time.deltaTime));
        }
    }
}
