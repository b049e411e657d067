using System;

namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// The confidence level of a keyFrames's tracked state.
    /// </summary>
    [Serializable]
    public enum TrackingConfidence
    {
        /// <summary>
        /// Denotes that the keyFrame is not tracked, or was inferred with low confidence.
        /// </summary>
        Low,

        /// <summary>
        /// Denotes that the KeyFrame is tracked or inferred with high confidence.
        /// </summary>
        High
    }
}
