/*
 * Highlights an object by setting the _OutlineColor property on the materials of its listed mesh
 * renderers. Select uses the select color and UnSelect uses the other color.
 */
using Core.Interactions;
using UnityEngine;

namespace Core.Interactions
{
    public class InteractionSelector : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer[] _meshRenderers;

        [SerializeField]
        private Color _notSelectColor = Color.black;
        [SerializeField]
        private Color _selectColor = Color.green;

        public void Select()
        {
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                // Renderer.material returns a per-renderer material instance, so the color change
                // affects only this renderer.
                _meshRenderers[i].material.SetColor("_OutlineColor", _selectColor);
            }
        }

        public void UnSelect()
        {
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                _meshRenderers[i].material.SetColor("_OutlineColor",  _notSelectColor);
            }
        }
    }
}
