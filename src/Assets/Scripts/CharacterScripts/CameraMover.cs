/*
 * Wires the first-person camera to the humanoid head bone and the main camera once at start, then
 * calls its position update every frame.
 */
using UnityEngine;

namespace Core.Character
{
    [RequireComponent(typeof(Animator))]
    public class CameraMover : MonoBehaviour
    {
        [SerializeField] private FPCamera _firstPersonCamera;

        private void Start()
        {
            Animator anim = GetComponent<Animator>();
            Transform headTrans = anim.GetBoneTransform(HumanBodyBones.Head);
            // Camera.main requires a scene camera tagged MainCamera.
            Transform camTrans = Camera.main.transform;
            _firstPersonCamera.Init(headTrans, camTrans);
        }

        private void Update()
        {
            _firstPersonCamera.PosChange();
        }
    }
}
