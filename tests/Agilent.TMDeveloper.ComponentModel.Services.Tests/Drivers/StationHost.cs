using Agilent.TMFramework.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Drivers
{
	/// <summary>
	/// A host with two simulated instruments and an equipment configuration file of one piece of equipment, "Dmm",
	/// whose driver sessions are given as XML; both files live in a TempFolder of its own.
	/// </summary>
	internal sealed class StationHost : EquipmentHost
	{
		public const string Dmm = "GPIB0::7::INSTR";
		public const string DmmIdentity = "Agilent Technologies,34401A,MY41012345,A.02.02";
		public const string Scope = "USB0::2391::6040::MY54321::INSTR";
		public const string Absent = "GPIB0::9::INSTR";

		private readonly TempFolder m_Folder;
		private readonly SimulatedInstruments m_Instruments;

		/// <summary>
		/// The folder is made before the base constructor runs, since that constructor writes
		/// equipment.xml into it.
		/// </summary>
		public StationHost(params string[] sessions)
			: this(new TempFolder(), sessions)
		{
		}

		private StationHost(TempFolder folder, string[] sessions)
			: base(EquipmentFile.Write(folder["equipment.xml"], EquipmentFile.Assets(EquipmentFile.Asset("Dmm", sessions))))
		{
			m_Folder = folder;
			// One line per instrument, as "resource=answer". Absent is left out, so nothing
			// answers it.
			m_Instruments = new SimulatedInstruments(folder["instruments.txt"],
				Dmm + "=" + DmmIdentity, Scope + "=Agilent Technologies,DSO-X 2024A,MY54321,02.41");
		}

		public IDriverSessionService Drivers
		{
			get { return Service<IDriverSessionService>(); }
		}

		/// <summary>
		/// The folder is deleted last, after the services and the list of instruments that use its
		/// files.
		/// </summary>
		public override void Dispose()
		{
			// save what changed: closing would ask in a message box otherwise
			Equipment.AutoSaveAll();
			base.Dispose();
			m_Instruments.Dispose();
			m_Folder.Dispose();
		}
	}
}
