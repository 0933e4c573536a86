/*
 * A command that calls Listen on each cached noise listener whose layer is in the mask and which
 * lies within the radius of the origin; Undo does nothing.
 */
using Core.Noize;
using UnityEngine;

namespace Core.Commands
{
    /// <summary>
    /// Шум: все слушатели в радиусе и на заданных слоях его слышат.
    /// </summary>
    public class CmdNoize : ICommand
    {
        private Transform _origin;
        private float _radius;
        private LayerMask _layers;

        public static ICommand Get(Transform origin, float radius, LayerMask layers)
        {
            return new CmdNoize { _origin = origin, _radius = radius, _layers = layers };
        }

        public void Execute()
        {
            // The loop runs over a snapshot, so changes to the cache made during Listen don't
            // affect this pass.
            var listeners = AbstractNoizable.NoizablesCache.ToArray();
            foreach (var listener in listeners)
            {
                // The listener's layer must be a set bit of the mask: layer 8 passes only if the
                // mask value has 256 set.
                if ((_layers.value & (1 << listener.gameObject.layer)) == 0)
                {
                    continue;
                }

                // Squared distances avoid a square root; a radius of 5 admits listeners up to 25
                // squared units away, the boundary included.
                if (Vector3.SqrMagnitude(listener.transform.position - _origin.position) > _radius * _radius)
                {
                    continue;
                }

                listener.Listen();
            }
        }

        public void Undo()
        {
        }
    }
}
