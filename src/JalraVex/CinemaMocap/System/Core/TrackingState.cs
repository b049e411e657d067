using System;

namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// Tracking State of the key frame.
    /// </summary>
    [Serializable]
    public enum TrackingState
    {
        /// <summary>
        /// KeyFrame is not tracked.
        /// </summary>
        NotTracked,

        /// <summary>
        /// KeyFrame is not tracked and is currently inferred.
        /// </summary>
        Inferred,

        /// <summary>
        /// KeyFrame is tracked and is not inferred.
        /// </summary>
        Tracked
    }
}
