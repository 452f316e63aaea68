using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMFramework.ComponentModel.Services.Station
{
	/// <summary>
	/// A service that holds the information kept on each equipment asset of the station: calibration status,
	/// manufacturer information, environmental conditions and tracking information.
	/// </summary>
	public interface IAssetInformationService
	{
		/// <summary>
		/// Gets whether the station has an asset of the given name.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <returns>True if the asset is known.</returns>
		bool Contains(string name);

		/// <summary>
		/// Gets the calibration status of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <returns>The calibration status, or null if the asset is unknown.</returns>
		CalibrationStatus GetCalibrationStatus(string name);

		/// <summary>
		/// Sets the calibration status of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <param name="calibrationStatus">The calibration status.</param>
		/// <returns>True if the asset is known and was changed.</returns>
		bool SetCalibrationStatus(string name, CalibrationStatus calibrationStatus);

		/// <summary>
		/// Gets the manufacturer information of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <returns>The manufacturer information, or null if the asset is unknown.</returns>
		ManufacturerInformation GetManufacturerInformation(string name);

		/// <summary>
		/// Sets the manufacturer information of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <param name="manufacturerInformation">The manufacturer information.</param>
		/// <returns>True if the asset is known and was changed.</returns>
		bool SetManufacturerInformation(string name, ManufacturerInformation manufacturerInformation);

		/// <summary>
		/// Gets the environmental conditions of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <returns>The environmental conditions, or null if the asset is unknown.</returns>
		EnvironmentalConditions GetEnvironmentalConditions(string name);

		/// <summary>
		/// Sets the environmental conditions of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <param name="environmentalConditions">The environmental conditions.</param>
		/// <returns>True if the asset is known and was changed.</returns>
		bool SetEnvironmentalConditions(string name, EnvironmentalConditions environmentalConditions);

		/// <summary>
		/// Gets the tracking information of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <returns>The tracking information, or null if the asset is unknown.</returns>
		EquipmentTrackingInformation GetTrackingInformation(string name);

		/// <summary>
		/// Sets the tracking information of an asset.
		/// </summary>
		/// <param name="name">The name of the asset.</param>
		/// <param name="trackingInformation">The tracking information.</param>
		/// <returns>True if the asset is known and was changed.</returns>
		bool SetTrackingInformation(string name, EquipmentTrackingInformation trackingInformation);

		/// <summary>
		/// Resolves the name a client uses for an asset to the name the station knows it by.
		/// </summary>
		/// <param name="requestor">The object making the request, or null.</param>
		/// <param name="acquisitionName">The name the client uses.</param>
		/// <returns>The resolved name, or the same name when it is not redirected.</returns>
		string ResolveClientResourceName(object requestor, string acquisitionName);
	}
}
