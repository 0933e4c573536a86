/*
 * Runs a finite state machine for this component: Start creates it, registers both serialized
 * states and enters the init state; Update ticks it each frame, and ChangeState switches by enum
 * value.
 */
using FSM;
using UnityEngine;

public class TestStateController : MonoBehaviour
{
    private FiniteStateMachine<TestStateController, States> FSM;
    
    [SerializeField] private TestInitState _initState = new TestInitState();
    [SerializeField] private TestBehaviourState _behState = new TestBehaviourState();
    
    public enum States
    {
        Idle,
        SomeBehaviour,
    }
    
    void Start()
    {
        // FSM exists only after Start, so ChangeState must not be called earlier.
        FSM = new FiniteStateMachine<TestStateController, States>(this);
        
        FSM.RegisterState(_initState);
        FSM.RegisterState(_behState);
        
        FSM.ChangeState(_initState.StateID);
    }

    public void ChangeState(States newState)
    {
        FSM.ChangeState(newState);
    }

    private void Update()
    {
        FSM.Update();
    }
}
