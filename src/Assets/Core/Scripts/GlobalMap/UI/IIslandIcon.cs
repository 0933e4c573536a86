using UnityEngine;

/// <summary>
/// Иконка острова на глобальной карте.
/// </summary>
public interface IIslandIcon
{
    void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null);
}
