/*
 * Runs island generation as one startup coroutine: heights are calculated and read, then passed to
 * mesh generation and then to texturing, with each yield waiting for the previous stage to finish.
 */
using UnityEngine;
using System.Collections;

namespace IslandGeneration
{
    [System.Serializable]
    public class IslandRandomGenerator : ChainUnit
    {
        [SerializeField] private HeightsGenerator _heightsGenerator;
        [SerializeField] private MeshGenerator _meshGenerator;
        [SerializeField] private TextureGenerator _textureGenerator;
    
        IEnumerator Start()
        {
            // GetHeights is read only after Calculating completes, and both later stages receive
            // the same array.
            yield return _heightsGenerator.Calculating();
            var heights = _heightsGenerator.GetHeights();

            yield return _meshGenerator.Generating(heights);
            yield return _textureGenerator.SetTextures(heights);
        }
    }
}
