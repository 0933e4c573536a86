// Engine stand-in: UnityEngine.AnimationCurve interpolates linearly between its keys (no tangents), clamped at both ends.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField]
        private float _time;

        [SerializeField]
        private float _value;

        public Keyframe(float time, float value)
        {
            _time = time;
            _value = value;
        }

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        public float value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    /// <summary>A curve through its keys; a prefab gives them in the field _keys as [{ "time": t, "value": v }, ...].</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] _keys;

        [NonSerialized]
        private Keyframe[] _sorted;

        [NonSerialized]
        private Keyframe[] _sortedFrom;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
        }

        /// <summary>The value at the time: linear between the neighbouring keys, the first or last key's value outside
        /// them, and 0 for a curve without keys.</summary>
        public float Evaluate(float time)
        {
            var keys = SortedKeys();
            if (keys.Length == 0)
            {
                return 0f;
            }

            if (time <= keys[0].time)
            {
                return keys[0].value;
            }

            var last = keys[keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }

            var upper = 1;
            while (keys[upper].time < time)
            {
                upper++;
            }

            var from = keys[upper - 1];
            var to = keys[upper];
            var span = to.time - from.time;
            return span <= 0f ? to.value : from.value + (to.value - from.value) * ((time - from.time) / span);
        }

        private Keyframe[] SortedKeys()
        {
            if (_keys == null)
            {
                return new Keyframe[0];
            }

            if (!ReferenceEquals(_sortedFrom, _keys))
            {
                _sorted = _keys.OrderBy(k => k.time).ToArray();
                _sortedFrom = _keys;
            }

            return _sorted;
        }
    }
}
