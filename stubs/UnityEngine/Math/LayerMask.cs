// Engine stand-in: UnityEngine.LayerMask, with a fixed name-to-layer table (builtin layers, then new names from 8 up).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private const int FirstUserLayer = 8;
        private const int LayerCount = 32;

        private static readonly object _tableLock = new object();
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };
        private static int _nextLayer = FirstUserLayer;

        private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        // Known names keep their layer; a new name gets the next free layer from 8 up (-1 once all 32 are used).
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            lock (_tableLock)
            {
                if (_layers.TryGetValue(layerName, out int layer))
                {
                    return layer;
                }
                if (_nextLayer >= LayerCount)
                {
                    return -1;
                }
                // Unity returns -1 for a name missing from the project's layers; this stub
                // registers it instead, so its number depends on the order in which new names are
                // first seen.
                layer = _nextLayer++;
                _layers.Add(layerName, layer);
                return layer;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                // Unknown names therefore set a bit here, where Unity would skip them.
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }
    }
}
