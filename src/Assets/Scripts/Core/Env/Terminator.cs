/*
 * Dissolves an object's meshes and then destroys it: Setup swaps every child MeshRenderer to a
 * dissolve shader, and Update lowers _dissolve from 0.5 to 0 over terminateSpeed seconds.
 */
using UnityEngine;

namespace Core.Environments
{
    public class Terminator : MonoBehaviour
    {
        private float _terminateSpeed = 0f;
        private float _time = 0f;

        private MeshRenderer[] _meshRends;

        private bool _setuped = false;

        private void Start()
        {
            _meshRends = this.GetComponentsInChildren<MeshRenderer>();
        }

        public void Setup(float terminateSpeed)
        {
            _time = 0f;
            _terminateSpeed = terminateSpeed;
            _setuped = true;

            _meshRends = this.GetComponentsInChildren<MeshRenderer>();

            Shader shader = Shader.Find("SolnoTra/vegetation_Dissolve");

            foreach (var rend in _meshRends)
            {
                rend.material.shader = shader;
            }
        }

        private void Update()
        {
            _time += Time.deltaTime;

            for (int i = 0; i < _meshRends.Length; i++)
            {
                // Lerp clamps its fraction: with terminateSpeed 0.75, the value is 0.25 at 0.375
                // seconds and reaches 0 at 0.75, when the object is destroyed.
                float dissolve = Mathf.Lerp(0.5f, 0, _time / _terminateSpeed);
                _meshRends[i].material.SetFloat("_dissolve", dissolve);
            }

            if(_time >= _terminateSpeed)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
