namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// The recognized input skeleton type.
    /// </summary>
    public enum InputSkeletonType
    {
        /// <summary>
        /// No input skeleton is recognized.
        /// </summary>
        None,

        /// <summary>
        /// Kinect1 20 joints skeleton.
        /// </summary>
        Kinect1_20Joint, 

        /// <summary>
        /// Kinect2 25 joints skeleton.
        /// </summary>
        Kinect2_25Joint
    }
}
