/*
 * Edits one property of a DriverSessionInfo through its TypeDescriptor for six configuration
 * types. Each case checks that the session ends up with a new configuration of the same type in
 * which only the edited property differs. The text is converted with the property's own converter,
 * so each case also checks that this converter accepts the invariant string.
 */
using System;
using System.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// Job: edit driver session configurations in a PropertyGrid. A DriverSessionInfo shows its configuration's
	/// properties; a configuration is immutable, so an edit builds a new one through the configuration's converter
	/// (TmTypeDescriptor.CloneAndSetValue -> CreateInstance), keeping every other value.
	/// </summary>
	public class SessionConfigurationEditingTests
	{
		/// <summary>
		/// Property elements for the IVI-COM and VXIplug&amp;play configurations, used in place of
		/// EquipmentFile.IO; the Vxipnp case uses them alone and the IviCom case adds Options.
		/// </summary>
		private const string Ivi = "<IdQueryAtInitialize>True</IdQueryAtInitialize><ResetAtInitialize>False</ResetAtInitialize>";

		[Theory]
		[InlineData(typeof(VisaIOSessionConfiguration), EquipmentFile.IO, "Timeout", "5000")]
		[InlineData(typeof(VisaIOSessionConfiguration), EquipmentFile.IO, "VisaResourceName", StationHost.Scope)]
		[InlineData(typeof(DirectIOSessionConfiguration), EquipmentFile.IO, "LockedAtOpen", "True")]
		[InlineData(typeof(JediDriverSessionConfiguration), EquipmentFile.IO, "OpenTimeout", "4000")]
		[InlineData(typeof(IviComSessionConfiguration), Ivi + "<Options>Cache=false</Options>", "Options", "Simulate=true")]
		[InlineData(typeof(VxipnpSessionConfiguration), Ivi, "ResetAtInitialize", "True")]
		public void EditBuildsANewConfigurationWithTheValueChanged(Type configurationType, string values, string property, string text)
		{
			// Only the two plain I/O configurations get no DriverType element; the other three all
			// name TestIviDriver.
			string driverType = configurationType == typeof(VisaIOSessionConfiguration) || configurationType == typeof(DirectIOSessionConfiguration)
				? "" : EquipmentFile.DriverType(typeof(TestIviDriver));
			using (StationHost host = new StationHost(EquipmentFile.Session("Edited", configurationType, StationHost.Dmm, values + driverType)))
			{
				DriverSessionInfo session = host.Configuration.Assets["Dmm"].Sessions[0];
				DriverSessionConfiguration before = session.DriverSessionConfiguration;
				// The property is looked up on the session, not on its configuration, because the
				// session itself exposes the configuration's properties.
				PropertyDescriptor descriptor = TypeDescriptor.GetProperties(session)[property];
				object value = descriptor.Converter.ConvertFromInvariantString(text);

				descriptor.SetValue(session, value);

				DriverSessionConfiguration after = session.DriverSessionConfiguration;
				Assert.IsType(configurationType, after);
				// NotSame proves the configuration was rebuilt rather than changed in place. The
				// loop then compares every property of the old configuration, so a value dropped
				// in the rebuild fails; for example, setting Timeout to 5000 must keep
				// LockedAtOpen False and OpenTimeout 2000.
				Assert.NotSame(before, after);
				foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(before))
				{
					Assert.Equal(p.Name == property ? value : p.GetValue(before), p.GetValue(after));
				}
				// Reading back through the session must give the converted value, not the text.
				Assert.Equal(value, descriptor.GetValue(session));
			}
		}
	}
}
