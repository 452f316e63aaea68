namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// Records the traffic between components and instruments, so that the instruments can be simulated later.
	/// </summary>
	public interface IJediRecorder
	{
		/// <summary>
		/// Records a query and its answer.
		/// </summary>
		/// <param name="acquisitionName">The driver session of the instrument.</param>
		/// <param name="cmd">The command.</param>
		/// <param name="args">The arguments of the command.</param>
		/// <param name="timeout">The timeout, in milliseconds.</param>
		/// <param name="result">The answer.</param>
		void RecordQuery(string acquisitionName, string cmd, object[] args, int timeout, object result);

		/// <summary>
		/// Records a write.
		/// </summary>
		/// <param name="acquisitionName">The driver session of the instrument.</param>
		/// <param name="cmd">The command.</param>
		/// <param name="args">The arguments of the command.</param>
		/// <param name="timeout">The timeout, in milliseconds.</param>
		void RecordWrite(string acquisitionName, string cmd, object[] args, int timeout);

		/// <summary>
		/// Records a read.
		/// </summary>
		/// <param name="acquisitionName">The driver session of the instrument.</param>
		/// <param name="resultValue">The value read.</param>
		void RecordRead(string acquisitionName, object resultValue);
	}
}
