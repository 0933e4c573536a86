// Engine stand-in: textures keep their size and pixels; sprites and audio clips are plain named assets.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    /// <summary>The stand-in reads the wrap mode in GetPixel: Clamp clamps, any other value (Unity's Repeat, 0) wraps.</summary>
    public enum TextureWrapMode
    {
        Clamp = 1
    }

    public class Texture : Object
    {
        internal int Width;
        internal int Height;

        internal Texture()
        {
            name = string.Empty;
        }

        public int width => Width;

        public int height => Height;

        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps its pixels (clear when made); Apply has nothing to upload. A blank placeholder is 0 by 0.</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels = new Color[0];

        internal Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture dimensions must not be negative.");
            }

            Width = width;
            Height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>The pixel at (x, y) from the bottom left. Here and in SetPixel, coordinates outside the texture clamp
        /// or wrap by wrapMode, as Unity does.</summary>
        public Color GetPixel(int x, int y)
        {
            if (Width == 0 || Height == 0)
            {
                return default;
            }

            return _pixels[Index(x, Width) + Index(y, Height) * Width];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (Width == 0 || Height == 0)
            {
                return;
            }

            _pixels[Index(x, Width) + Index(y, Height) * Width] = color;
        }

        public void Apply()
        {
        }

        private int Index(int value, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Math.Clamp(value, 0, size - 1);
            }

            var wrapped = value % size;
            return wrapped < 0 ? wrapped + size : wrapped;
        }
    }

    public class Sprite : Object
    {
        internal Sprite()
        {
            name = string.Empty;
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
            name = string.Empty;
        }

        /// <summary>A clip has no samples: it lasts no time.</summary>
        public float length => 0f;
    }
}
