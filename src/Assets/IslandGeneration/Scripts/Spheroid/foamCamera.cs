using UnityEngine;

/// <summary>
/// Камера пены у берегов: рисует только в кадр, когда объекты острова поменялись.
/// </summary>
[RequireComponent(typeof(Camera))]
public class foamCamera : MonoBehaviour
{
    public static bool NeedUpdate;

    private Camera _camera;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        _camera.enabled = NeedUpdate;
        NeedUpdate = false;
    }
}
