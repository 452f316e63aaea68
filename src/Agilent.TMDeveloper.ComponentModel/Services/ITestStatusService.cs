using System;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that decides, when a test fails or an error occurs, whether the test is repeated (pause on fail).
	/// </summary>
	public interface ITestStatusService
	{
		/// <summary>
		/// Reports that a requestor failed.
		/// </summary>
		/// <param name="requestor">The object that failed.</param>
		/// <returns>True if the requestor should repeat its test.</returns>
		bool CheckOnFail(object requestor);

		/// <summary>
		/// Reports that a requestor failed, with a description of the failure.
		/// </summary>
		/// <param name="requestor">The object that failed.</param>
		/// <param name="description">The description of the failure: text, or a results field path.</param>
		/// <param name="retry">Whether the user may choose to repeat the test.</param>
		/// <returns>True if the requestor should repeat its test.</returns>
		bool CheckOnFail(object requestor, object description, bool retry);

		/// <summary>
		/// Reports that an error occurred in a requestor.
		/// </summary>
		/// <param name="requestor">The object in which the error occurred.</param>
		/// <param name="exception">The error.</param>
		/// <param name="retry">Whether the user may choose to repeat the test.</param>
		/// <returns>True if the requestor should repeat its test.</returns>
		bool CheckOnError(object requestor, Exception exception, bool retry);
	}
}
