// Engine stand-in: UnityEngine.Bounds, axis-aligned box from a center and a size as in Unity.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Color, whose Equals compares each component with float.Equals (so NaN equals
    /// NaN), the float == used here makes a color with any NaN component unequal even to itself.
    /// </summary>
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _extents * 2f; }
            set { _extents = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return _extents; }
            set { _extents = value; }
        }

        public Vector3 min => _center - _extents;

        public Vector3 max => _center + _extents;
    }
}
