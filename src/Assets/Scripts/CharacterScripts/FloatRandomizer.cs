/*
 * An Animator state behaviour that writes a random float between the minimum and maximum to the
 * named parameter when its state is left.
 */
using UnityEngine;

public class FloatRandomizer : StateMachineBehaviour
{
    [SerializeField] private string _floatName;
    [SerializeField] private float _minValue;
    [SerializeField] private float _maxValue;
    [SerializeField] private bool _isStep = true;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float newValue = Random.Range(_minValue, _maxValue);

        // With stepping on, values are rounded to whole numbers, so 2.6 becomes 3.
        if (_isStep)
            newValue = Mathf.RoundToInt(newValue);

        animator.SetFloat(_floatName, newValue);
    }
}
