// Stand-in for Unity's UnityEngine.UI Graphic, MaskableGraphic, Text, Image, RawImage: plain values, no rendering.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        protected Material m_Material;
        private Color m_Color = Color.white;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                {
                    // Unity uses the canvas default material here; this stub makes a plain new
                    // Material.
                    s_DefaultGraphicMaterial = new Material();
                }
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        // Falls back to the default material when none is set, as the engine does.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        /// <summary>
        /// Unity marks layout, vertices and material for rebuild; this stub does nothing.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }

        // No fading over time here: the target value is set at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Unity tweens the CanvasRenderer's color and leaves color unchanged; this stub
            // overwrites color.
            Color c = targetColor;
            if (!useAlpha)
            {
                c.a = m_Color.a;
            }
            color = c;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Unity fades the CanvasRenderer's alpha without touching color; here the alpha of
            // color itself is replaced at once.
            Color c = m_Color;
            c.a = alpha;
            color = c;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private float m_LineSpacing = 1f;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        // Plain estimate: half a font size per character of the longest line.
        public virtual float preferredWidth
        {
            // Unity measures the text with the font; here "Hi\nthere" at fontSize 14 gives 5 × 14
            // × 0.5 = 35.
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }

        public virtual float preferredHeight
        {
            get { return m_Text.Split('\n').Length * fontSize * m_LineSpacing; }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }

        // Sprites here carry no pixel size, so the rect keeps its size.
        public virtual void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get; set; }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }
    }
}
