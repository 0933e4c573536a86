/*
 * Runs queued callbacks after a delay, or again and again, from inside a Unity MonoBehaviour
 * singleton. Callers register entries with SetDelayedAction or SetRepeatedActionByName, and Update
 * polls the list only once every _repeatTime seconds. So an action can fire up to about five
 * seconds after its due time.
 */
using System;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

public class DelayedAction
{
    public string Name;
    public Action FutureAction;
    public long StartTime;
    /// <summary>
    /// Delay in seconds; CheckDelayedAction multiplies it by 1000 to compare it with SharedTime
    /// timestamps.
    /// </summary>
    public long DelayTimer;
    public bool IsRepeating;
}

public class DelayedActionManager : SingletonMonoBehaviour<DelayedActionManager>
{
    private List<DelayedAction> _actionsToDelay;
    private float _currentTimer;
    /// <summary>
    /// Polling period in seconds of game time; it sets how finely delays are resolved.
    /// </summary>
    private float _repeatTime = 5f;

    protected override void OnAwake()
    {
        _actionsToDelay = new List<DelayedAction>();
    }

    private void Update()
    {
        // Time.deltaTime follows time scale, so a paused game also pauses the polling.
        _currentTimer += Time.deltaTime;
        if (_currentTimer >= _repeatTime)
        {
            CheckDelayedAction();
            _currentTimer = 0f;
        }
    }

    public void SetDelayedAction(Action actionToDelay, int delayTime)
    {
        _actionsToDelay.Add(new DelayedAction()
        {
            FutureAction = actionToDelay,
            StartTime = SharedTime.GetTimestamp(),
            DelayTimer = delayTime,
        });
    }

    public void SetRepeatedActionByName(string actionName, Action actionToDelay, int repeatTime)
    {
        _actionsToDelay.Add(new DelayedAction()
        {
            Name = actionName,
            FutureAction = actionToDelay,
            StartTime = SharedTime.GetTimestamp(),
            DelayTimer = repeatTime,
            IsRepeating = true,
        });
    }

    private void CheckDelayedAction()
    {
        List<DelayedAction> removeList = new List<DelayedAction>();
        foreach (var action in new List<DelayedAction>(_actionsToDelay))
        {
            // Example: StartTime 10000 with DelayTimer 3 is due once the timestamp reaches 13000,
            // and it fires on the first poll at or after that.
            if (action.StartTime + action.DelayTimer * 1000 <= SharedTime.GetTimestamp())
            {
                action.FutureAction();
                if (action.IsRepeating)
                {
                    // The next period counts from when the check ran, not from the due time, so
                    // repeats drift later by up to one poll interval.
                    action.StartTime = SharedTime.GetTimestamp();
                }
                else
                {
                    removeList.Add(action);
                }
            }
        }
        
        // Removal waits until after the loop; the loop walks a copy, so callbacks may add new
        // entries while it runs.
        foreach (var action in removeList)
        {
            _actionsToDelay.Remove(action);
        }
    }
}
