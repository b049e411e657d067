// Stand-in for Unity's UnityEngine.UI LayoutGroup, GridLayoutGroup, CanvasScaler, GraphicRaycaster: settings kept, no layout or raycasting.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    /// <summary>
    /// Unity moves child RectTransforms into this grid; here nothing moves them.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        private int m_ConstraintCount = 2;

        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = value < 1 ? 1 : value; }
        }
    }

    /// <summary>
    /// Unity's CanvasScaler sets its Canvas's scaleFactor each update; this one only stores
    /// settings.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        // Pointer positions are not raycast here: nothing is hit.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
