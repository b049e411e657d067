using System;

namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// HandState of the corresponding body joint.
    /// </summary>
    [Serializable]
    public enum HandState
    {
        /// <summary>
        /// Hand state is not known.
        /// </summary>
        Unknown,

        /// <summary>
        /// The corresponding body joint that this hand belongs to is currently not tracked.
        /// </summary>
        NotTracked,

        /// <summary>
        /// Hand is open state. Body joint is tracked.
        /// </summary>
        Open,

        /// <summary>
        /// Hand close state. Body joint is tracked.
        /// </summary>
        Closed,

        /// <summary>
        /// Hand state is lasso in which the index finger and middle finger are extended.
        /// This is not supported for Kinect1.
        /// </summary>
        Lasso
    }
}
