/*
 * Builds an island in stages as a coroutine: heights are computed first and passed to mesh and
 * texture generation, then the grass map from texturing is handed to each enabled object generator
 * in turn.
 */
using System.Collections;
using UnityEngine;

namespace IslandGeneration
{
    public class IslandGenerator : MonoBehaviour
    {
        private IslandHeightsGenerator _heightsGen;
        private IslandMeshGenerator _meshGen;
        private IslandTexturesGenerator _texturesGen;
        private IslandObjectsGenerator[] _objectsGen;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so each yield waits for the previous
        /// stage to finish.
        /// </summary>
        private IEnumerator Start()
        {
            _heightsGen = this.GetComponent<IslandHeightsGenerator>();
            _meshGen = this.GetComponent<IslandMeshGenerator>();
            _texturesGen = this.GetComponent<IslandTexturesGenerator>();
            _objectsGen = this.GetComponentsInChildren<IslandObjectsGenerator>();
            yield return _heightsGen.Calculating();
            var heights = _heightsGen.GetHeights();
            yield return _meshGen.Generating(heights);
            yield return _texturesGen.SetTextures(heights);
            // Read only after SetTextures has completed, so the map reflects the finished
            // textures.
            var grassMap = _texturesGen.GetGrassMap();
            yield return new WaitForSeconds(2);
            for (int i = 0; i < _objectsGen.Length; i++)
            {
                // Disabled generators are skipped, and enabled ones run one after another rather
                // than in parallel.
                if (_objectsGen[i].enabled)
                    yield return _objectsGen[i].CalculateMap(grassMap);
            }
        }
    }
}
