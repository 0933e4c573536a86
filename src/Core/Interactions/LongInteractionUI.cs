/*
 * Fills a circular image over a set duration and calls an action when the fill completes.
 * StartInteraction resets the timer and fill and shows the object. Update advances the timer, and
 * once it reaches the duration it runs the action and hides itself; StopInteraction hides it early
 * without running the action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LongInteractionUI : MonoBehaviour
{
    [SerializeField] private Image _circleImage;
    private float _interactionTime = 3f;
    
    private bool _interactionOn;

    private Action _endAction;
    private float _currentTimer;

    public void StartInteraction(Action endAction, float interactionTimer)
    {
        _endAction = endAction;
        _interactionOn = true;
        _interactionTime = interactionTimer;
        _circleImage.fillAmount = 0;
        _currentTimer = 0;
        gameObject.SetActive(true);
    }

    public void StopInteraction()
    {
        gameObject.SetActive(false);
        _interactionOn = false;
    }

	void Update ()
	{
	    if (!_interactionOn)
	        return;

	    _currentTimer += Time.deltaTime;
	    
	    // Fill is elapsed time over duration; for example, 1.5 s of 3 s gives 0.5.
	    _circleImage.fillAmount = _currentTimer / _interactionTime;
	    
	    if (_currentTimer >= _interactionTime)
	    {
	        _endAction();
	        StopInteraction();
	    }
    }
}
