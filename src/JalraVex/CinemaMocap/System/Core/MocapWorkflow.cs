namespace JalraVex.CinemaMocap.System.Core
{
    /// <summary>
    /// Different workflows supported by CinemaMocap.
    /// </summary>
    public enum MocapWorkflow
    {
        /// <summary>
        /// Recording workflow.
        /// </summary>
        Record = 1,

        /// <summary>
        /// Editing workflow.
        /// </summary>
        Review = 2
    }
}
