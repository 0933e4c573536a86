// Engine stand-in: coroutines and the yield instructions the game waits on, stepped by Engine each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds each coroutine's stack of nested enumerators and what it last yielded. Wait fixes
    /// resume times from Time at the moment of the yield, and IsReady tells Engine whether the
    /// coroutine may step. Engine asks once after Update and once after LateUpdate, and only
    /// WaitForEndOfFrame resumes on the second pass. A destroyed owner ends the coroutine.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        private object _waitingFor;
        private float _resumeAt;
        private float _resumeAtRealtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            Stack.Push(routine);
        }

        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
        }

        internal void Wait(object instruction)
        {
            _waitingFor = instruction;
            if (instruction is WaitForSeconds seconds)
            {
                _resumeAt = Time.time + seconds.Seconds;
            }
            else if (instruction is WaitForSecondsRealtime realtime)
            {
                _resumeAtRealtime = Time.realtimeSinceStartup + realtime.Seconds;
            }
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (Owner.IsDestroyed)
            {
                Done = true;
                return false;
            }

            switch (_waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= _resumeAt;
                case WaitForSecondsRealtime _:
                    return !endOfFrame && Time.realtimeSinceStartup >= _resumeAtRealtime;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case Coroutine other:
                    return !endOfFrame && other.Done;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    return !endOfFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float Seconds;
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}
