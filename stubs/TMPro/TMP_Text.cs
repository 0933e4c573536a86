// Stands in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI keep their text and color; nothing is drawn, and the
// rendered size is a plain estimate from the text's length (rich-text tags left out).
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>The estimate assumes TMP's default font size: each character half as wide as a line is high.</summary>
        private const float LineHeight = 36f;
        private const float CharWidth = LineHeight * 0.5f;

        private static readonly Regex _tags = new Regex("<[^>]*>", RegexOptions.Compiled);

        [SerializeField]
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public new Transform transform => base.transform;

        public float renderedWidth
        {
            get
            {
                var longest = 0;
                foreach (var line in Lines())
                {
                    longest = Math.Max(longest, line.Length);
                }

                return longest * CharWidth;
            }
        }

        public float renderedHeight => Lines().Length * LineHeight;

        /// <summary>A box centered on the object, as large as the rendered text.</summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(renderedWidth, renderedHeight, 0f));

        /// <summary>There is no mesh to update.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }

        private string[] Lines()
        {
            if (string.IsNullOrEmpty(_text))
            {
                return Array.Empty<string>();
            }

            return _tags.Replace(_text, string.Empty).Split('\n');
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
