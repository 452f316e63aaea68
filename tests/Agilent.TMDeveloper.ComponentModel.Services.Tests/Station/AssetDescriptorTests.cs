/*
 * Tests IAssetDescriptorService on the sample equipment file loaded by EquipmentHost. A descriptor
 * is made from the type the equipment entry names, then returned again on later requests and
 * shared with the configuration's descriptor holder. Unknown equipment, or a type the descriptor
 * is not of, is refused by an exception or, on request, by null.
 */
using System;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// A descriptor type that no equipment of the sample file names.
	/// </summary>
	public class Counter53131Descriptor : AssetDescriptor
	{
	}

	/// <summary>
	/// Job: get the asset descriptor of a piece of equipment by name (IAssetDescriptorService.GetAssetDescriptor).
	/// </summary>
	public class AssetDescriptorTests
	{
		[Fact]
		public void AssetDescriptorIsCreatedOnceForItsEquipment()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				IAssetDescriptorService descriptors = host.Service<IAssetDescriptorService>();
				// Asking for the base type AssetDescriptor still gives Dmm34401Descriptor, the
				// type the file names for Dmm.
				Dmm34401Descriptor dmm = Assert.IsType<Dmm34401Descriptor>(descriptors.GetAssetDescriptor(null, "Dmm", typeof(AssetDescriptor)));
				Assert.Equal("Dmm", dmm.AssetName);
				Assert.Equal("Agilent Technologies:34401A:MY41012345", dmm.ManufacturerInformation.ToString());
				// The locator ends with the requested type's full name and the asset name joined
				// by "&&".
				Assert.EndsWith("/Station/AssetDescriptor/" + typeof(AssetDescriptor).FullName + "&&Dmm", dmm.Locator);

				// Asked again, by the base type or by the concrete type, the same instance comes
				// back, and it is the one the asset's descriptor holder keeps.
				Assert.Same(dmm, descriptors.GetAssetDescriptor(null, "Dmm", typeof(AssetDescriptor)));
				Assert.Same(dmm, descriptors.GetAssetDescriptor(null, "Dmm", typeof(Dmm34401Descriptor)));
				Assert.Same(dmm, host.Configuration.Assets["Dmm"].AssetDescriptorHolders[0].AssetDescriptor);

				AssetDescriptor scope = Assert.IsType<AssetDescriptor>(descriptors.GetAssetDescriptor(null, "Scope", typeof(AssetDescriptor)));
				Assert.Equal("Scope", scope.AssetName);
				// A null expected type is accepted and gives the same descriptor type.
				Assert.IsType<Dmm34401Descriptor>(descriptors.GetAssetDescriptor(null, "Dmm", null));
			}
		}

		[Theory]
		[InlineData("Nowhere", typeof(AssetDescriptor))]
		[InlineData("Dmm", typeof(Counter53131Descriptor))]
		public void AssetDescriptorThatCannotBeHadIsRefused(string name, Type expectedType)
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(SampleEquipment.Write(folder["equipment.xml"])))
			{
				IAssetDescriptorService descriptors = host.Service<IAssetDescriptorService>();
				// By default the refusal throws an exception naming the equipment; passing false
				// as the last argument gives null instead.
				AssetResourceAcquisitionException error = Assert.Throws<AssetResourceAcquisitionException>(
					() => descriptors.GetAssetDescriptor(null, name, expectedType));
				Assert.Contains(name, error.Message);
				Assert.Null(descriptors.GetAssetDescriptor(null, name, expectedType, false));
			}
		}
	}
}
