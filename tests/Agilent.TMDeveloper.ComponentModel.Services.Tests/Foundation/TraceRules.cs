using System;
using System.IO;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Foundation
{
	/// <summary>
	/// Rules of the trace switches: a switch passes its level and those before it; its configured value is a level
	/// name or number; the logging explorer and options set every switch at once, the progress switch included.
	/// </summary>
	public class TraceSwitchLevels
	{
		/// <summary>
		/// Value is set as configuration would set it, and Level is derived from it.
		/// </summary>
		private class ConfiguredSwitch : TmTraceSwitch
		{
			public ConfiguredSwitch(string value)
				: base("FoundationConfiguredSwitch", "A switch whose value is configured.")
			{
				Value = value;
			}
		}

		/// <summary>
		/// Each level passes all levels before it. All also passes Info3.
		/// </summary>
		[Theory]
		[InlineData(TmTraceLevel.Off, "")]
		[InlineData(TmTraceLevel.Error, "E")]
		[InlineData(TmTraceLevel.Warning, "EW")]
		[InlineData(TmTraceLevel.Info, "EWI")]
		[InlineData(TmTraceLevel.Info2, "EWI2")]
		[InlineData(TmTraceLevel.All, "EWI23")]
		public void ASwitchPassesItsLevelAndThoseBefore(TmTraceLevel level, string passed)
		{
			TmTraceSwitch traceSwitch = new TmTraceSwitch("FoundationSwitch", "A switch of the tests.");
			traceSwitch.Level = level;

			Assert.Equal(passed, (traceSwitch.TraceError ? "E" : "") + (traceSwitch.TraceWarning ? "W" : "") +
				(traceSwitch.TraceInfo ? "I" : "") + (traceSwitch.TraceInfo2 ? "2" : "") + (traceSwitch.TraceInfo3 ? "3" : ""));
		}

		[Theory]
		[InlineData("Info2", TmTraceLevel.Info2)]
		[InlineData("warning", TmTraceLevel.Warning)]
		[InlineData("6", TmTraceLevel.Info3)]
		public void AConfiguredValueIsALevelNameOrNumber(string value, TmTraceLevel level)
		{
			// Names ignore case, and a number is read as a level: "6" gives Info3.
			Assert.Equal(level, new ConfiguredSwitch(value).Level);
		}

		[Fact]
		public void SetLevelForAllSwitchesReachesEverySwitch()
		{
			// The progress switch and one made just now are included, so switches made late must
			// be reached too.
			TmTraceSwitch[] switches =
			{
				TmTraceSwitch.StationSwitch, TmTraceSwitch.SystemSwitch, TmTraceSwitch.DataSwitch, TmTraceSwitch.AssetSwitch,
				RunInfoProvider.ProgressBarInfoClass.ProgressBarSwitch, new TmTraceSwitch("FoundationLateSwitch", "Made last.")
			};
			// Switch levels are shared with other tests, so they are saved here and restored in
			// finally.
			TmTraceLevel[] before = Array.ConvertAll(switches, s => s.Level);
			try
			{
				TmTraceSwitch.SetLevelForAllSwitches(TmTraceLevel.Info2);

				Assert.All(switches, s => Assert.Equal(TmTraceLevel.Info2, s.Level));
			}
			finally
			{
				for (int i = 0; i < switches.Length; i++)
				{
					switches[i].Level = before[i];
				}
			}
		}
	}

	/// <summary>
	/// Rules of a trace entry: the message is formatted only when arguments are given (paths with braces stay as
	/// they are); its text names the switch, level, caller and message, and the exception when it says more.
	/// </summary>
	public class TraceEntryFormatting
	{
		[Theory]
		[InlineData("Calibration service - attempting adapter: {0}.", "Default", "Calibration service - attempting adapter: Default.")]
		[InlineData(@"Saving to {TmDeveloperData}\Configuration.", null, @"Saving to {TmDeveloperData}\Configuration.")]
		public void AMessageIsFormattedOnlyWithArguments(string message, string argument, string expected)
		{
			TmTraceEntry entry = argument == null
				? new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info3, message)
				: new TmTraceEntry(this, TmTraceSwitch.DataSwitch, TmTraceLevel.Info3, message, argument);

			Assert.Equal(expected, entry.Message);
		}

		[Fact]
		public void TheTextNamesSwitchLevelCallerMessageAndException()
		{
			IOException full = new IOException("The disk is full.");

			string withMessage = new TmTraceEntry("Adapter", TmTraceSwitch.StationSwitch, TmTraceLevel.Error, full, "Save failed.").ToString();
			// With a null caller the text has no caller part. With no message the exception's
			// message is used alone, without its type.
			string exceptionOnly = new TmTraceEntry(null, TmTraceSwitch.StationSwitch, TmTraceLevel.Warning, full).ToString();

			// The start of the text is not checked; only its tail is.
			Assert.EndsWith(" TmStationSwitch Error: Adapter: Save failed. (IOException: The disk is full.)", withMessage);
			Assert.EndsWith(" TmStationSwitch Warning: The disk is full.", exceptionOnly);
		}
	}
}
