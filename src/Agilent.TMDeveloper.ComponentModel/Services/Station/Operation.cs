namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
    /// <summary>
    /// Specifies whether a particular operation has failed, succeeded, or is not attempted.
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// The operation has not been performed.
        /// </summary>
        NotStarted = 0,

        /// <summary>
        /// The operation was started successfully.
        /// </summary>
        Started = 1,

        /// <summary>
        /// The operation was cancelled.
        /// </summary>
        Cancelled = 2,

        /// <summary>
        /// The operation was completed successfully.
        /// </summary>
        Completed = 3,
    }
}
