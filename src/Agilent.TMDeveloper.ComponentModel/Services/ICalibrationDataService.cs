using Agilent.TMDeveloper.ComponentModel.Services.Data;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that gets, stores and invalidates calibration data, by subject of calibration and label.
	/// </summary>
	public interface ICalibrationDataService
	{
		/// <summary>
		/// Gets the calibration data that answers a request; throws if none does.
		/// </summary>
		/// <param name="requestor">The object requesting the data, or null.</param>
		/// <param name="request">The request.</param>
		/// <returns>The calibration data.</returns>
		object GetData(object requestor, CalibrationDataRequest request);

		/// <summary>
		/// Gets the calibration data that answers a request.
		/// </summary>
		/// <param name="requestor">The object requesting the data, or null.</param>
		/// <param name="request">The request.</param>
		/// <param name="throwException">Whether to throw when no data answers the request, rather than return null.</param>
		/// <returns>The calibration data, or null.</returns>
		object GetData(object requestor, CalibrationDataRequest request, bool throwException);

		/// <summary>
		/// Stores calibration data.
		/// </summary>
		/// <param name="requestor">The object storing the data, or null.</param>
		/// <param name="calibrationData">The calibration data.</param>
		/// <param name="flags">How the data is stored.</param>
		void SetData(object requestor, object calibrationData, StorageFlags flags);

		/// <summary>
		/// Invalidates the calibration data that answers a request.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="request">The request.</param>
		/// <param name="flags">Where the data is invalidated.</param>
		void InvalidateData(object requestor, CalibrationDataRequest request, StorageFlags flags);

		/// <summary>
		/// Invalidates calibration data.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="calibrationData">The calibration data.</param>
		void InvalidateData(object requestor, object calibrationData);

		/// <summary>
		/// Makes the subject-of-calibration identifier of an object (an asset name, a connection, manufacturer
		/// information...).
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="subjectOfCalibration">The subject of calibration.</param>
		/// <returns>The identifier.</returns>
		string GenerateSubjectOfCalibrationId(object requestor, object subjectOfCalibration);
	}
}
