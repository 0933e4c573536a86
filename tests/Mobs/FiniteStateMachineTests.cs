/*
 * Checks the generic FiniteStateMachine with states that append their Enter, Execute and Exit
 * calls to a list passed in as the machine's entity, so the order of calls can be compared. It
 * covers changing state, reverting, and refusing a state that was unregistered.
 */
using System;
using System.Collections.Generic;
using FSM;
using Xunit;

namespace Tests.Mobs
{
    public class FiniteStateMachineTests
    {
        private enum Mood
        {
            Calm,
            Angry,
            Asleep
        }

        private sealed class Logged : FSMState<List<string>, Mood>
        {
            private readonly Mood _id;

            public Logged(Mood id)
            {
                _id = id;
            }

            public override Mood StateID => _id;

            /// <summary>
            /// _entity is the list given to the machine's constructor, shared by every registered
            /// state.
            /// </summary>
            public override void Enter() => _entity.Add("enter " + _id);

            public override void Execute() => _entity.Add("execute " + _id);

            public override void Exit() => _entity.Add("exit " + _id);
        }

        [Fact]
        public void ChangingState_ExitsTheOldOneAndEntersTheNew_AndUpdateExecutesOnlyTheCurrent()
        {
            var log = new List<string>();
            var fsm = new FiniteStateMachine<List<string>, Mood>(log);
            var calm = fsm.RegisterState(new Logged(Mood.Calm));
            fsm.RegisterState(new Logged(Mood.Angry));

            // With no current state yet, Update logs nothing.
            fsm.Update();
            fsm.ChangeState(Mood.Calm);
            fsm.Update();
            fsm.ChangeState(Mood.Angry);
            fsm.Update();
            // Reverting runs Exit on Angry and Enter on Calm, just as a change does.
            fsm.RevertToPreviousState();

            Assert.Same(calm, fsm.GetCurrentState());
            Assert.Equal(new[]
            {
                "enter Calm", "execute Calm", "exit Calm", "enter Angry", "execute Angry", "exit Angry", "enter Calm"
            }, log);
        }

        [Fact]
        public void AStateThatIsNotRegistered_CannotBeEntered()
        {
            var fsm = new FiniteStateMachine<List<string>, Mood>(new List<string>());
            var asleep = fsm.RegisterState(new Logged(Mood.Asleep));
            fsm.UnregisterState(asleep);

            // Exactly the type Exception is required, and the failed change leaves no current
            // state.
            Assert.Throws<Exception>(() => fsm.ChangeState(Mood.Asleep));
            Assert.Null(fsm.GetCurrentState());
        }
    }
}
