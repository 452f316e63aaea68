using System;
using System.Data;
using System.IO;
using System.Threading;

using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Xunit;

using ConnectionPath = Agilent.TMDeveloper.ComponentModel.Connections.Path;
using PathElement = Agilent.TMDeveloper.ComponentModel.Connections.PathElement;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Data
{
	/// <summary>Calibration data of a gain: frequency to gain.</summary>
	public class GainTable : CalibrationData
	{
		public GainTable()
		{
			Columns.Add("Frequency", typeof(double));
			Columns.Add("Gain", typeof(double));
		}

		public static GainTable Of(string subject, string label, double gain)
		{
			GainTable data = new GainTable();
			data.SubjectOfCalibration = subject;
			data.Label = label;
			// One row at frequency 1e6. Gain reads the first row only.
			data.Rows.Add(1e6, gain);
			return data;
		}

		public double Gain
		{
			get { return (double)Rows[0]["Gain"]; }
		}
	}

	/// <summary>Calibration data of another kind.</summary>
	public class OffsetTable : CalibrationData
	{
	}

	/// <summary>
	/// A host's calibration data manager, its file adapter's folders in a temporary folder.
	/// </summary>
	internal sealed class CalibrationHost : IDisposable
	{
		public readonly TempFolder Folder = new TempFolder();
		public readonly BaseServiceManager Host = new BaseServiceManager();

		public CalibrationHost()
		{
			// Both folders lie inside the temporary folder. Invalidated data go to Expired.
			Adapter.CalibrationDataDirectory = Folder["Calibration"];
			Adapter.InvalidatedCalibrationDataDirectory = Folder["Expired"];
		}

		public CalibrationDataManager Manager
		{
			get { return (CalibrationDataManager)Host.GetService(typeof(CalibrationDataManager)); }
		}

		public CalibrationDataFileSystemAdapter Adapter
		{
			get { return (CalibrationDataFileSystemAdapter)Manager.Adapters["Default"]; }
		}

		public ICalibrationDataService Service
		{
			get { return (ICalibrationDataService)Host.GetService(typeof(ICalibrationDataService)); }
		}

		/// <summary>
		/// MinValue and Zero stand for no time stamp and no duration, so the newest data answer.
		/// </summary>
		public static CalibrationDataRequest Request(string subject, string label)
		{
			return new CalibrationDataRequest(subject, label, typeof(CalibrationData), DateTime.MinValue, TimeSpan.Zero);
		}

		public int Files(string folder)
		{
			// A folder not yet created counts as zero files.
			return Directory.Exists(Folder[folder]) ? Directory.GetFiles(Folder[folder]).Length : 0;
		}

		public void Dispose()
		{
			// The host is disposed before the folder it writes to is deleted.
			Host.Dispose();
			Folder.Dispose();
		}
	}

	/// <summary>
	/// Job: calibration data of two labels for one subject are stored, found by request and by key, invalidated
	/// and no longer found.
	/// </summary>
	public class CalibrationDataStoreFindInvalidate
	{
		[Fact]
		public void TwoLabelsOfOneSubjectAreStoredFoundInvalidatedAndNoLongerFound()
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				c.Service.SetData(null, GainTable.Of("Dmm34401", "Gain", 2.0), StorageFlags.None);
				c.Service.SetData(null, GainTable.Of("Dmm34401", "Offset", 3.0), StorageFlags.None);

				Assert.Equal(2.0, ((GainTable)c.Service.GetData(null, CalibrationHost.Request("Dmm34401", "Gain"))).Gain);
				Assert.Equal(3.0, ((GainTable)c.Service.GetData(null, CalibrationHost.Request("Dmm34401", "Offset"))).Gain);

				// Refreshed so that the view lists the files just written.
				c.Manager.Refresh(false);
				DataView view = c.Manager.CreateView();
				view.RowFilter = "Label = 'Offset'";
				Assert.Single(view);
				Assert.Equal("Dmm34401", view[0]["SubjectOfCalibration"]);
				string key = (string)view[0]["AdapterKey"];
				GainTable byKey = (GainTable)c.Manager.GetDataByKey((string)view[0]["Adapter"], key, typeof(CalibrationData));
				Assert.Equal(3.0, byKey.Gain);

				// Invalidated both ways: by request through the service, and by adapter key
				// through the manager.
				c.Service.InvalidateData(null, CalibrationHost.Request("Dmm34401", "Gain"), StorageFlags.None);
				c.Manager.InvalidateDataByKey("Default", key);

				// With false a missing answer gives null. Without it, GetData throws
				// DataComponentNotFoundException.
				Assert.Null(c.Service.GetData(null, CalibrationHost.Request("Dmm34401", "Gain"), false));
				Assert.Throws<DataComponentNotFoundException>(() => c.Service.GetData(null, CalibrationHost.Request("Dmm34401", "Offset")));
				Assert.Empty(c.Manager.CreateView());
				Assert.Equal(0, c.Files("Calibration"));
				// Invalidated files are moved, not deleted: both end up in Expired.
				Assert.Equal(2, c.Files("Expired"));
			}
		}
	}

	/// <summary>
	/// Rule: a request is answered by the most recent data of its subject, label and type (or a derived type)
	/// stored at or before its time stamp (now if none), and no older than its duration.
	/// </summary>
	public class CalibrationRequestMatching
	{
		/// <param name="at">Time stamp of the request: null for none, else the position between the first (0)
		/// and the second (1) storage.</param>
		/// <param name="within">Duration of the request, in the time between the two storages; 0 for none.</param>
		[Theory]
		[InlineData(null, 0, "Gain", 2.0)]
		[InlineData(1.0, 0, "Gain", 2.0)]
		[InlineData(0.5, 0, "Gain", 1.0)]
		[InlineData(0.0, 0, "Gain", 1.0)]
		[InlineData(-0.5, 0, "Gain", null)]
		[InlineData(0.5, 0.25, "Gain", null)]
		[InlineData(1.0, 0.5, "Gain", 2.0)]
		[InlineData(null, 0, "Offset", null)]
		public void TheRequestFindsTheDataValidAtItsTime(double? at, double within, string label, double? expected)
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);
				DateTime first = StoredTimes(c)[0];
				// Waits until the clock passes the first time stamp, so the second storage is
				// strictly later and "between" is never zero.
				while (DateTime.Now <= first)
				{
					Thread.Yield();
				}
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 2.0), StorageFlags.None);
				DateTime second = StoredTimes(c)[1];
				TimeSpan between = second - first;

				// With storages at t1 and t2: at 0.5 lies between them and finds 1.0, and -0.5
				// lies before both and finds none. At 0.5 with a quarter of the gap, the first
				// data are half a gap old, too old, so none. At 1.0 with half the gap, the second
				// data, stored at that moment, give 2.0.
				DateTime timeStamp = (at == null) ? DateTime.MinValue : first + TimeSpan.FromTicks((long)(between.Ticks * at.Value));
				TimeSpan duration = TimeSpan.FromTicks((long)(between.Ticks * within));
				GainTable data = (GainTable)c.Service.GetData(null,
					new CalibrationDataRequest("Dmm", label, typeof(GainTable), timeStamp, duration), false);

				Assert.Equal(expected, (data == null) ? (double?)null : data.Gain);
			}
		}

		[Theory]
		[InlineData(typeof(GainTable), true)]
		[InlineData(typeof(CalibrationData), true)]
		[InlineData(typeof(OffsetTable), false)]
		[InlineData(null, true)]
		public void TheDataMustBeOfTheRequestedTypeOrDerivedFromIt(Type type, bool found)
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);

				object data = c.Service.GetData(null, new CalibrationDataRequest("Dmm", "Gain", type, DateTime.MinValue, TimeSpan.Zero), false);

				Assert.Equal(found, data is GainTable);
			}
		}

		/// <summary>
		/// Sorted by TimeStamp, so [0] is the first storage and [1] the second.
		/// </summary>
		private static DateTime[] StoredTimes(CalibrationHost c)
		{
			c.Manager.Refresh(false);
			DataView view = c.Manager.CreateView();
			view.Sort = "TimeStamp";
			DateTime[] times = new DateTime[view.Count];
			for (int i = 0; i < view.Count; i++)
			{
				times[i] = (DateTime)view[i]["TimeStamp"];
			}
			return times;
		}
	}

	/// <summary>
	/// Rule: StorageFlags.None keeps the data already stored beside the new data; any other flag invalidates the
	/// stored data of the same subject, label and type first.
	/// </summary>
	public class CalibrationStorageFlags
	{
		[Theory]
		[InlineData(StorageFlags.None, 2, 0)]
		[InlineData(StorageFlags.Replace, 1, 1)]
		public void StoringAgainKeepsOrReplacesTheOlderData(StorageFlags flags, int stored, int expired)
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);
				c.Service.SetData(null, GainTable.Of("Dmm", "Offset", 5.0), StorageFlags.None);
				// With Replace only the older Gain file moves to Expired. With None both Gain
				// files stay. The Offset file, counted by the "+ 1", is never touched.
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 2.0), flags);

				Assert.Equal(stored + 1, c.Files("Calibration"));
				Assert.Equal(expired, c.Files("Expired"));
				Assert.Equal(2.0, ((GainTable)c.Service.GetData(null, CalibrationHost.Request("Dmm", "Gain"))).Gain);
			}
		}
	}

	/// <summary>
	/// Rule: data are written to the first adapter that stores them, or to every adapter with CascadeWrites;
	/// a request is answered by the first adapter that holds an answer.
	/// </summary>
	public class CalibrationCascadeWrites
	{
		[Theory]
		[InlineData(false, 0)]
		[InlineData(true, 1)]
		public void CascadeWritesStoresInEveryAdapter(bool cascade, int inSecond)
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				CalibrationDataFileSystemAdapter second = new CalibrationDataFileSystemAdapter();
				second.CalibrationDataDirectory = c.Folder["Second"];
				// Added after Default, so without CascadeWrites the Default adapter alone takes
				// the write.
				c.Manager.Adapters.Add(second, "Second");
				c.Manager.CascadeWrites = cascade;

				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);
				// Naming the adapter writes there only. The Offset request is then answered from
				// Second, since Default holds no Offset.
				c.Manager.SetData(null, GainTable.Of("Dmm", "Offset", 2.0), StorageFlags.None, "Second");

				Assert.Equal(1, c.Files("Calibration"));
				Assert.Equal(inSecond + 1, c.Files("Second"));
				Assert.Equal(2.0, ((GainTable)c.Service.GetData(null, CalibrationHost.Request("Dmm", "Offset"))).Gain);
				// An adapter name not in the collection throws ArgumentException.
				Assert.Throws<ArgumentException>(() => c.Manager.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None, "Missing"));
			}
		}
	}

	/// <summary>
	/// Rule: a request may be changed and retried by a post-load handler (the "minus one" mechanism), or answered
	/// by a pre-load handler.
	/// </summary>
	public class CalibrationLoadEvents
	{
		[Fact]
		public void APostLoadHandlerRetriesWithAnotherRequestAndAPreLoadHandlerAnswers()
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				c.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);
				int loads = 0;
				c.Manager.PostCalibrationDataLoad += (sender, e) =>
				{
					// Only the first load retries, so a retried request that also failed could not
					// loop. "Old" is not stored, and the retry with "Gain" answers: two loads in
					// all.
					if (loads++ == 0 && e.Data == null)
					{
						e.Request = CalibrationHost.Request("Dmm", "Gain");
						e.Retry = true;
					}
				};

				Assert.Equal(1.0, ((GainTable)c.Service.GetData(null, CalibrationHost.Request("Dmm", "Old"))).Gain);
				Assert.Equal(2, loads);

				GainTable given = GainTable.Of("Dmm", "Gain", 9.0);
				// The pre-load answer is returned as it is, though nothing is stored for "Other".
				c.Manager.PreCalibrationDataLoad += (sender, e) => e.Data = given;
				Assert.Same(given, c.Service.GetData(null, CalibrationHost.Request("Dmm", "Other")));
			}
		}
	}

	/// <summary>
	/// Rule: the subject-of-calibration identifier of an object: names through the resource-name service (a
	/// comma list becomes an identifier per name), manufacturer information, tracking identity, the assets of a
	/// path's active elements, joined by ';'.
	/// </summary>
	public class SubjectOfCalibrationIdentifier
	{
		/// <summary>
		/// "Bench" is redirected to "Dmm,Dvm" and gives "Dmm;Dvm". Repeated names appear once, and
		/// manufacturer fields are joined by ':'. Of the path, only the active elements count, so
		/// Cable is left out.
		/// </summary>
		public static TheoryData<object, string> Subjects()
		{
			EquipmentTrackingInformation tracking = new EquipmentTrackingInformation();
			tracking.TrackingIdentity = "TAG-7";
			ConnectionPath path = new ConnectionPath();
			path.Elements.Add(new PathElement("Switch", true));
			path.Elements.Add(new PathElement("Cable", false));
			path.Elements.Add(new PathElement("Dmm", true));

			return new TheoryData<object, string>
			{
				{ "Scope", "Scope" },
				{ "Bench", "Dmm;Dvm" },
				{ new ManufacturerInformation("Agilent", "34401A", "MY123", null, null, null, null, null, null), "Agilent:34401A:MY123" },
				{ tracking, "TAG-7" },
				{ new string[] { "Scope", "Counter", "Scope" }, "Scope;Counter" },
				{ path, "Switch;Dmm" },
			};
		}

		[Theory]
		[MemberData(nameof(Subjects))]
		public void TheIdentifierIsMadeFromTheSubject(object subject, string expected)
		{
			using (CalibrationHost c = new CalibrationHost())
			{
				// The redirection file maps "Bench" to the comma list "Dmm,Dvm".
				File.WriteAllText(c.Folder["names.xml"], ResourceNameRedirection.RedirectionFile("Any", "Bench", "Dmm,Dvm"));
				ResourceNameRedirection.DefaultAdapter(c.Host).NameRedirectionFile = c.Folder["names.xml"];

				Assert.Equal(expected, c.Service.GenerateSubjectOfCalibrationId(null, subject));
			}
		}
	}

	/// <summary>
	/// Rule: the catalog lists the data files of the folder, leaving out files that cannot be read; a fast
	/// refresh reads only adapters that need it; an asynchronous refresh reports through DataViewChanged.
	/// </summary>
	public class CalibrationCatalog
	{
		[Fact]
		public void AnotherHostListsTheStoredFilesAndLeavesOutUnreadableOnes()
		{
			using (CalibrationHost writer = new CalibrationHost())
			{
				writer.Service.SetData(null, GainTable.Of("Dmm", "Gain", 1.0), StorageFlags.None);
				writer.Service.SetData(null, GainTable.Of("Scope", "Gain", 2.0), StorageFlags.None);
				// Not a readable data set, so this file is left out: the view shows two rows, not
				// three.
				File.WriteAllText(writer.Folder["Calibration/broken.xml"], "<not a data set");

				using (BaseServiceManager host = new BaseServiceManager())
				{
					CalibrationDataManager manager = (CalibrationDataManager)host.GetService(typeof(CalibrationDataManager));
					((CalibrationDataFileSystemAdapter)manager.Adapters["Default"]).CalibrationDataDirectory = writer.Folder["Calibration"];
					int refreshing = 0;
					manager.ManagerRefreshing += delegate { refreshing++; };

					// The second fast refresh finds nothing to read, so ManagerRefreshing fires
					// once.
					manager.FastRefresh(false);
					manager.FastRefresh(false);
					Assert.Equal(1, refreshing);
					Assert.Equal(2, manager.CreateView().Count);

					using (ManualResetEvent changed = new ManualResetEvent(false))
					{
						writer.Service.SetData(null, GainTable.Of("Counter", "Gain", 3.0), StorageFlags.None);
						// Subscribed before Refresh(true), so its completion is not missed. The
						// third stored file then gives three rows.
						manager.DataViewChanged += delegate { changed.Set(); };
						manager.Refresh(true);
						Assert.True(changed.WaitOne(TimeSpan.FromSeconds(30)), "The asynchronous refresh did not complete.");
					}
					Assert.Equal(3, manager.CreateView().Count);
				}
			}
		}
	}
}
