using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// A trace switch whose level is a <see cref="TmTraceLevel"/>. Its display name is the category of the
	/// messages traced through it. The level is read from the application configuration file
	/// (system.diagnostics/switches, by level name or number) and is Off by default.
	/// </summary>
	public class TmTraceSwitch : Switch
	{
		#region Fields
		private static readonly List<TmTraceSwitch> m_switches = new List<TmTraceSwitch>();
		private static readonly TmTraceSwitch m_stationSwitch = new TmTraceSwitch("TmStationSwitch", "Station equipment configuration and instrument drivers.");
		private static readonly TmTraceSwitch m_systemSwitch = new TmTraceSwitch("TmSystemSwitch", "Framework services.");
		private static readonly TmTraceSwitch m_dataSwitch = new TmTraceSwitch("TmDataSwitch", "Component, calibration, configuration and driving data.");
		private static readonly TmTraceSwitch m_assetSwitch = new TmTraceSwitch("TmAssetSwitch", "Assets and asset descriptors.");
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a switch with the given display name (the trace category) and description.
		/// </summary>
		public TmTraceSwitch(string displayName, string description) : base(displayName, description, TmTraceLevel.Off.ToString())
		{
			lock (m_switches)
			{
				m_switches.Add(this);
			}
		}
		#endregion

		#region Properties
		/// <summary>The switch for station equipment and instrument drivers.</summary>
		public static TmTraceSwitch StationSwitch
		{
			get { return m_stationSwitch; }
		}

		/// <summary>The switch for the framework services.</summary>
		public static TmTraceSwitch SystemSwitch
		{
			get { return m_systemSwitch; }
		}

		/// <summary>The switch for data services.</summary>
		public static TmTraceSwitch DataSwitch
		{
			get { return m_dataSwitch; }
		}

		/// <summary>The switch for assets.</summary>
		public static TmTraceSwitch AssetSwitch
		{
			get { return m_assetSwitch; }
		}

		/// <summary>
		/// Gets or sets the level of trace output the switch passes.
		/// </summary>
		public TmTraceLevel Level
		{
			get { return (TmTraceLevel)SwitchSetting; }
			set { SwitchSetting = (int)value; }
		}

		/// <summary>True when errors are traced.</summary>
		public bool TraceError
		{
			get { return Level >= TmTraceLevel.Error; }
		}

		/// <summary>True when warnings are traced.</summary>
		public bool TraceWarning
		{
			get { return Level >= TmTraceLevel.Warning; }
		}

		/// <summary>True when informational messages are traced.</summary>
		public bool TraceInfo
		{
			get { return Level >= TmTraceLevel.Info; }
		}

		/// <summary>True when detailed informational messages are traced.</summary>
		public bool TraceInfo2
		{
			get { return Level >= TmTraceLevel.Info2; }
		}

		/// <summary>True when the most detailed informational messages are traced.</summary>
		public bool TraceInfo3
		{
			get { return Level >= TmTraceLevel.Info3; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets the level of every trace switch.
		/// </summary>
		public static void SetLevelForAllSwitches(TmTraceLevel level)
		{
			lock (m_switches)
			{
				foreach (TmTraceSwitch traceSwitch in m_switches)
				{
					traceSwitch.Level = level;
				}
			}
		}

		/// <summary>
		/// Reads the configured value, a level name or number.
		/// </summary>
		protected override void OnValueChanged()
		{
			SwitchSetting = (int)Enum.Parse(typeof(TmTraceLevel), Value, true);
		}
		#endregion
	}
}
