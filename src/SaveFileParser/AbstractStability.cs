/*
 * Base for components that report how stable a building piece is.
 */
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Прочность постройки.
    /// </summary>
    public abstract class AbstractStability : MonoBehaviour
    {
        public abstract float GetStability();
    }
}
