/*
 * Checks that IslandHeightsGenerator, given only a 1×1 island form texture set by reflection,
 * produces a 256 × 256 height map that spans nearly 0 to 1.
 */
using System.Reflection;
using IslandGeneration;
using UnityEngine;
using Xunit;

namespace Tests.Islands
{
    public class IslandHeightsGeneratorTests
    {
        [Fact]
        public void Calculating_ComputesA256MapNormalisedToOne()
        {
            var generator = new GameObject("island").AddComponent<IslandHeightsGenerator>();
            typeof(IslandHeightsGenerator).GetField("_islandForm", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(generator, new Texture2D(1, 1, TextureFormat.ARGB32, false));

            generator.StartCoroutine(generator.Calculating());
            // Runs up to 600 frames of 0.02 s, sleeping 5 ms each, until GetHeights stops
            // returning null.
            for (var frame = 0; frame < 600 && generator.GetHeights() == null; frame++)
            {
                System.Threading.Thread.Sleep(5);
                Engine.RunFrame(0.02f);
            }

            var heights = generator.GetHeights();
            Assert.Equal(256, heights.GetLength(0));
            Assert.Equal(256, heights.GetLength(1));
            var min = float.MaxValue;
            var max = float.MinValue;
            foreach (var h in heights)
            {
                min = Mathf.Min(min, h);
                max = Mathf.Max(max, h);
            }

            // A map normalised to one should reach close to both ends: the lowest value at most
            // 0.2 and the highest at least 0.8.
            Assert.InRange(min, 0f, 0.2f);
            Assert.InRange(max, 0.8f, 1f);
        }
    }
}
