/*
 * Furniture anchors register themselves by transform in a shared static lookup while enabled, and
 * report a placement level read once from a parent build unit and then cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Building
{
    public class FurnAnchor : MonoBehaviour
    {
        [SerializeField]
        private FurnAnchorType _type;

        private static Dictionary<Transform, FurnAnchor> _anchors;
        /// <summary>
        /// Created lazily on first access, so the first OnEnable can register without separate
        /// setup.
        /// </summary>
        public static Dictionary<Transform, FurnAnchor> Anchors => _anchors == null ? _anchors = new Dictionary<Transform, FurnAnchor>() : _anchors;

        private bool _placingLevelCalculated;
        private int _placingLevel;

        public virtual void OnEnable()
        {
            // Dictionary.Add throws if this transform is already registered.
            Anchors.Add(transform, this);
        }

        public int GetLevel()
        {
            if (_placingLevelCalculated)
            {
                return _placingLevel;
            }
            // Without a parent BuildUnit the level stays 0, and that value is cached as well.
            if (transform.parent != null)
            {
                BuildUnit buildUnit = transform.parent.GetComponent<BuildUnit>();
                if (buildUnit != null)
                {
                    _placingLevel = buildUnit.GetLevel();
                }
            }
            _placingLevelCalculated = true;
            return _placingLevel;
        }

        public byte GetType()
        {
            return (byte)_type;
        }

        private void OnDisable()
        {
            Anchors.Remove(transform);
        }
    }
}
