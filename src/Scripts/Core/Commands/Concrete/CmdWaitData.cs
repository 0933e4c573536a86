/*
 * Holds the settings for a timed wait command: its duration, completion, execute and fail
 * callbacks, an optional fail check, and lifetime flags. All fields are readonly, so an instance
 * can't change after it is built.
 */
using System;

namespace Core.Commands
{
    public class CmdWaitData
    {
        public readonly float ExecutionTime;
        public readonly Action OnComplete;
        public readonly Action OnExecute;
        public readonly Action OnFail;
        public readonly Func<bool> FailCondition;
        public readonly bool KeepAlive;
        public readonly bool DestroyAfterComplete;

        /// <summary>
        /// By default nothing runs on execute or fail, there is no fail check, the command is not
        /// kept alive, and it is destroyed after completing.
        /// </summary>
        public CmdWaitData(float executionTime, Action onComplete, Action onExecute = null, Action onFail = null, Func<bool> failCondition = null, bool keepAlive = false, bool destroyAfterComplete = true)
        {
            ExecutionTime = executionTime;

            OnComplete = onComplete;
            OnExecute = onExecute;
            OnFail = onFail;
            FailCondition = failCondition;
            KeepAlive = keepAlive;
            DestroyAfterComplete = destroyAfterComplete;
        }
    }
}
