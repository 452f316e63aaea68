namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// The kinds of resource the framework's services manage and resolve by name. The catalogs store a kind
	/// as its name.
	/// </summary>
	public enum ResourceKind
	{
		/// <summary>Any kind of resource.</summary>
		Any,
		/// <summary>An asset descriptor: a component describing a piece of station equipment.</summary>
		AssetDescriptor,
		/// <summary>Calibration data.</summary>
		CalibrationData,
		/// <summary>Configuration data.</summary>
		Configuration,
		/// <summary>A connection interface.</summary>
		ConnectionInterface,
		/// <summary>A connection provider.</summary>
		ConnectionProvider,
		/// <summary>An instrument driver.</summary>
		Driver,
		/// <summary>A named driver session of a piece of equipment.</summary>
		DriverSession,
		/// <summary>An instrument driver type.</summary>
		DriverType,
		/// <summary>Driving data.</summary>
		DrivingData,
		/// <summary>A measurement interface.</summary>
		MeasurementInterface,
		/// <summary>A resource, such as a connection described by driving data.</summary>
		Resource
	}
}
