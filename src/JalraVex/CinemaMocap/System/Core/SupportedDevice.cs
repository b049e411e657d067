namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// Defines all supported devices in CinemaMocap.
    /// </summary>
    public enum SupportedDevice
    {
        /// <summary>
        /// Kinect 1 device.
        /// </summary>
        Kinect1,

        /// <summary>
        /// Kinect 2 device.
        /// </summary>
        Kinect2
    }
}
