/*
 * While its Animator state updates, sets every listed bool parameter to false on each update.
 */
using UnityEngine;

public class TurnOffParameters : StateMachineBehaviour
{
    [SerializeField] private string[] _parameters; 
    
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < _parameters.Length; i++)
            animator.SetBool(_parameters[i], false);
    }
}
