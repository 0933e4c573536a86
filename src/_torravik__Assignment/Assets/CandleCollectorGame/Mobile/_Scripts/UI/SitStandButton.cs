/*
 * Toggles the player between running and crouching when the Sit input is released, swapping which
 * of two button graphics is shown.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Character;
using UnityEngine;

public class SitStandButton : MonoBehaviour
{
    [SerializeField] private GameObject _sit;
    [SerializeField] private GameObject _stand;
    private MoveStyleManager _moveStyleManager;
    
    /// <summary>
    /// Polls once per frame until an object tagged Player with a MoveStyleManager exists, so the
    /// button works even if it is enabled before the player spawns.
    /// </summary>
    private IEnumerator FindPlayer()
    {
        while (_moveStyleManager == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                _moveStyleManager = player.GetComponent<MoveStyleManager>();
            }

            yield return null;
        }
    }


    private void OnEnable()
    {
       
        {
            if (_moveStyleManager == null)
            {
                StartCoroutine(FindPlayer());
            }
        }
    }

    private void Update()
    {
        if (_moveStyleManager == null)
        {
            return;
        }

        // Walk and Crouch both switch to Run and show the sit graphic; Run switches to Crouch and
        // shows the stand graphic; any other style leaves everything unchanged.
        if (CustomInput.CustomButton.AllButtons1["Sit"].GetButtonUp())
        {
            switch (_moveStyleManager.GetMoveStyle())
            {
                case MoveStyle.Walk:
                case MoveStyle.Crouch:
                    _moveStyleManager.SetMoveStyle(MoveStyle.Run);
                    _sit.SetActive(true);
                    _stand.SetActive(false);
                    break;
                case MoveStyle.Run:
                    _moveStyleManager.SetMoveStyle(MoveStyle.Crouch);
                    _sit.SetActive(false);
                    _stand.SetActive(true);
                    break;
            }
        }
    }
}
