/*
 * Holds a module's typed State and exposes its lifecycle to the core only through explicit
 * IInternalModule methods. Each of these forwards to a protected hook or to Serializer. Subclasses
 * override the hooks to build defaults or to adjust State around loading and saving.
 */
using System;
using SharedLogic.Core;

namespace SharedLogic
{
    /// <summary>
    /// База модуля шаредлоджика: хранит состояние, которое ядро создаёт, восстанавливает из сохранения
    /// и сериализует при сохранении.
    /// </summary>
    public abstract class ModuleBase<TState> : ISharedModule, IInternalModule where TState : class
    {
        protected ModuleBase(SharedLogicCore sharedLogic)
        {
            SharedLogic = sharedLogic;
        }

        protected SharedLogicCore SharedLogic { get; }

        protected TState State { get; set; }

        protected virtual void MakeDefaultStateProtected()
        {
            // Activator.CreateInstance<TState> needs a public parameterless constructor on TState.
            State = Activator.CreateInstance<TState>();
        }

        protected virtual void AfterSetState()
        {
        }

        protected virtual void BeforeSerialize()
        {
        }

        void IInternalModule.SetState(byte[] state)
        {
            // Loading only replaces State; AfterSetState runs when the core calls
            // AfterStateSetted.
            State = Serializer.Deserialize<TState>(state);
        }

        void IInternalModule.MakeDefaultState()
        {
            MakeDefaultStateProtected();
        }

        void IInternalModule.AfterStateSetted()
        {
            AfterSetState();
        }

        void IInternalModule.BeforeGetState()
        {
            BeforeSerialize();
        }

        byte[] IInternalModule.GetSerializedState()
        {
            return Serializer.Serialize(State);
        }
    }
}
