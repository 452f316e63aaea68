using System.ComponentModel.Design;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides base functionality for adapters that provide read/write access.
	/// </summary>
	public abstract class EquipmentConfigurationReadWriteAdapter : EquipmentConfigurationAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationReadWriteAdapter"/> class.
		/// </summary>
		public EquipmentConfigurationReadWriteAdapter()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationReadWriteAdapter" /> class.
		/// </summary>
		public EquipmentConfigurationReadWriteAdapter(
			IServiceContainer serviceContainer)
			: base(serviceContainer)
		{
		}

		/// <summary>
		/// Saves the adapter's configuration data.
		/// </summary>
		/// <param name="throwException">Determine whether this method should throw the exception. </param>
		protected internal abstract void Save(bool throwException);
	}
}
