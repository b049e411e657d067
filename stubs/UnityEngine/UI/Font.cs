// Stand-in for Unity's UnityEngine.Font, TextAnchor, FontStyle (text rendering module): a plain asset.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font()
        {
        }

        /// <summary>
        /// Only the name is kept; no glyphs or metrics exist in this stub.
        /// </summary>
        public Font(string name)
        {
            this.name = name;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }
}
