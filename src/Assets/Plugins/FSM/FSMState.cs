/*
 * Base for FSM states, each keyed by a U identifier and acting on a T entity stored by
 * RegisterState.
 */
namespace FSM {
    public abstract class FSMState<T,U>
    {
        protected T _entity;

        public abstract U StateID { get; }
        
        protected FSMState(){}
        
        public void RegisterState( T entity )
        {
            _entity = entity;
        }
        
        public virtual void Enter(){}

        public virtual void Execute(){}
        
        public virtual void Exit(){}
    }
}
