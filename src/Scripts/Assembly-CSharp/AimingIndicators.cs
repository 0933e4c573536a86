/*
 * Shows one of three aiming-state UI objects, plus a green aim icon, based on the player's
 * PlayerTargetFinder. OnEnable starts a coroutine that checks every frame for the object tagged
 * "Player" until it gets its finder component. Update does nothing until then. After that it picks
 * one state: aiming off, aiming with no target, or aiming with a target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AimingIndicators : MonoBehaviour
{
    [SerializeField] private GameObject _noActive;
    [SerializeField] private GameObject _noTarget;
    [SerializeField] private GameObject _getTarget;
    [SerializeField] private GameObject _greenAimIcon;

    private Core.Character.InputSpace.PlayerTargetFinder _playerTargetFinder;

    private IEnumerator _init;

    private void OnEnable()
    {
        // Stopping any search still running keeps only one Init coroutine alive when the object is
        // disabled and enabled again.
        if (_init != null)
        {
            StopCoroutine(_init);
        }

        _init = Init();
        StartCoroutine(_init);
    }

    private IEnumerator Init()
    {
        GameObject player;
        // The loop ends only once the component is found, so a Player object without it keeps this
        // polling every frame.
        while (_playerTargetFinder == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
            {
                yield return null; // Wait frame
            }
            else
            {
                _playerTargetFinder = player.GetComponent<Core.Character.InputSpace.PlayerTargetFinder>();
                yield return null;
            }
        }

        // Clearing the handle tells OnEnable that no search is running.
        _init = null;
    }

    private void Update()
    {
        if (_playerTargetFinder == null)
        {
            return;
        }

        _greenAimIcon.SetActive(_playerTargetFinder.IsActive());
        // After each Update exactly one of the three state objects is active.
        if (_playerTargetFinder.IsActive())
        {
            if (_playerTargetFinder.GetTargetTrans() == null)
            {
                _noActive.SetActive(false);
                _noTarget.SetActive(true);
                _getTarget.SetActive(false);
            }
            else
            {
                _noActive.SetActive(false);
                _noTarget.SetActive(false);
                _getTarget.SetActive(true);
            }
        }
        else
        {
            _noActive.SetActive(true);
            _noTarget.SetActive(false);
            _getTarget.SetActive(false);
        }
    }
}
