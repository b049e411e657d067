using System;

namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// Describes if a point lies on the frame's edge. Can be combined.
    /// </summary>
    [Serializable]
    public enum FrameEdges
    {
        /// <summary>
        /// The points do not lie close to any edge.
        /// </summary>
        None = 0,

        /// <summary>
        /// The x coordinate of the points lies close to the right edge.
        /// </summary>
        Right = 1,

        /// <summary>
        /// The x coordinate of the points lies close to the left edge.
        /// </summary>
        Left = 2,

        /// <summary>
        /// The y coordinate of the points lies close to the top edge.
        /// </summary>
        Top = 4,

        /// <summary>
        /// The y coordinate of the points lies close to the bottom edge.
        /// </summary>
        Bottom = 8
    }
}
