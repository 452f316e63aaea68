/*
 * Tests IDriverAnalysisService on an EquipmentHost whose file is never written, so only the
 * installed technologies matter. A driver type counts as supported when a technology makes it.
 * SerializeConfiguration gives one session configuration per resource name and driver type, and it
 * is kept until ClearProperties drops it.
 */
using System;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.InstrumentIO;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Station
{
	/// <summary>
	/// Job: driver analysis for designers (IDriverAnalysisService): which driver types the station's technologies
	/// support, and the session configuration a designer edits for a resource and driver type.
	/// </summary>
	public class DriverAnalysisTests
	{
		[Theory]
		[InlineData(typeof(VisaIO), true)]
		[InlineData(typeof(DirectIO), true)]
		[InlineData(typeof(Uri), false)]
		public void DriverTypeIsSupportedWhenATechnologyCreatesIt(Type driverType, bool supported)
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(folder["equipment.xml"]))
			{
				// Uri is a type that no technology makes, so it must be reported as unsupported.
				Assert.Equal(supported, host.Service<IDriverAnalysisService>().IsDriverTypeSupported(null, driverType));
			}
		}

		[Fact]
		public void SessionConfigurationIsKeptPerResourceAndDriverTypeUntilCleared()
		{
			using (TempFolder folder = new TempFolder())
			using (EquipmentHost host = new EquipmentHost(folder["equipment.xml"]))
			{
				IDriverAnalysisService analysis = host.Service<IDriverAnalysisService>();
				ResourceDescriptor meter = new ResourceDescriptor("Meter");
				// A new DriverSessionInfo is named after the resource, and its configuration type
				// matches the driver type.
				DriverSessionInfo session = Assert.IsType<DriverSessionInfo>(analysis.SerializeConfiguration(null, meter, typeof(VisaIO)));
				Assert.Equal("Meter", session.AcquisitionName);
				Assert.IsType<VisaIOSessionConfiguration>(session.DriverSessionConfiguration);
				// A separate ResourceDescriptor with the same name finds the kept session, so the
				// lookup does not depend on the descriptor instance.
				Assert.Same(session, analysis.SerializeConfiguration(null, new ResourceDescriptor("Meter"), typeof(VisaIO)));
				// The same resource with another driver type gets its own session and
				// configuration type.
				Assert.IsType<DirectIOSessionConfiguration>(((DriverSessionInfo)analysis.SerializeConfiguration(null, meter, typeof(DirectIO))).DriverSessionConfiguration);
				Assert.Empty(analysis.GetConfigurableProperties(null, meter, typeof(VisaIO)));

				analysis.ClearProperties(null, meter, typeof(VisaIO));
				// After ClearProperties, a new session replaces the kept one.
				Assert.NotSame(session, analysis.SerializeConfiguration(null, meter, typeof(VisaIO)));
				// An unsupported driver type throws instead of giving a session.
				Assert.Throws<InstrumentDriverTechnologyAdapterException>(() => analysis.SerializeConfiguration(null, meter, typeof(Uri)));
			}
		}
	}
}
