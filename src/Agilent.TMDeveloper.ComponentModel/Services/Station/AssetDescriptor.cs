using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Describes a piece of station equipment to the components that use it. The equipment service creates an asset
	/// descriptor for an equipment asset (see IAssetDescriptorService) and initializes it with the asset's name; a
	/// derived class adds the equipment's features and specifications.
	/// </summary>
	public class AssetDescriptor : TmComponent
	{
		private string m_AssetName = string.Empty;

		/// <summary>
		/// Gets the acquisition name of the equipment asset described.
		/// </summary>
		public string AssetName
		{
			get { return m_AssetName; }
		}

		/// <summary>
		/// Gets the manufacturer information of the equipment asset, as the equipment service holds it.
		/// </summary>
		public ManufacturerInformation ManufacturerInformation
		{
			get
			{
				IAssetInformationService service = (IAssetInformationService)GetService(typeof(IAssetInformationService));
				return service == null ? null : service.GetManufacturerInformation(m_AssetName);
			}
		}

		/// <summary>
		/// Initializes the descriptor for an equipment asset.
		/// </summary>
		/// <param name="assetName">The acquisition name of the equipment asset.</param>
		public virtual void Initialize(string assetName)
		{
			m_AssetName = assetName;
		}
	}
}
