/*
 * Tracks the player's tutorial progress. TutorialState holds the current step and a per-step
 * counter map, and TutorialModule reads and changes them, raising OnSetStep on each step change. A
 * fresh state starts at EyeСontrol with an empty map. A step whose counter was never increased
 * reads as 0.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class TutorialState
    {
        [Key(0)]
        public TutorialStep CurrentStep;

        /// <summary>
        /// This dictionanry could be used to have additional counters or to track
        /// the state of more complex tutorial steps
        /// </summary>
        [Key(1)]
        public Dictionary<TutorialStep, short> ExtentedStepData;
    }

    public class TutorialModule : ModuleBase<TutorialState>
    {

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check even with no
        /// subscribers.
        /// </summary>
        public event Action<TutorialStep> OnSetStep = (TutorialStep step) => { };

        public TutorialModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal void SetStep(TutorialStep state)
        {
            // The state is updated before handlers run, so a handler calling GetStep sees the new
            // step.
            State.CurrentStep = state;
            this.OnSetStep(state);
        }

        internal TutorialStep GetStep()
        {
            return State.CurrentStep;
        }

        public bool IsTutorialCompleted()
        {
            return State.CurrentStep == TutorialStep.Completed;
        }


        protected override void MakeDefaultStateProtected()
        {
            this.State = new TutorialState
            {
                CurrentStep = TutorialStep.EyeСontrol,
                ExtentedStepData = new Dictionary<TutorialStep, short>()
            };
        }

        /// <summary>
        /// Used to count how many times a tutorial step was shown
        /// </summary>
        public int GetTutorialStepCounter(TutorialStep stateId)
        {
            // A step with no entry reads as 0 instead of throwing.
            if (State.ExtentedStepData.ContainsKey(stateId))
            {
                return State.ExtentedStepData[stateId];
            }
            else
            {
                return 0;
            }
        }

        public void IncreaseTutorialStepCounter(TutorialStep stateId)
        {
            // A step's first increase adds it at 0 and then raises it to 1; the counter is a
            // short, so past 32767 it wraps to -32768.
            if (!State.ExtentedStepData.ContainsKey(stateId))
            {
                State.ExtentedStepData.Add(stateId, 0);
            }

            State.ExtentedStepData[stateId]++;
        }

    }
}
