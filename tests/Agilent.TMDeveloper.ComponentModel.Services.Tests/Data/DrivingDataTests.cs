/*
 * Tests the TM data manager's driving-data service against a service host whose default file
 * adapter stores driving data in a temporary folder. BenchSettings is a minimal data component
 * with a Name/Value table. DrivingDataHost wires the host to the folder, reads the catalog once,
 * and answers the create dialog so that CreateData returns without a user. Each test builds its
 * own host in a using block. The tests cover creating, listing, editing, validating and removing
 * an instance, cancelling either dialog, name errors, validation status, and a second host reading
 * the same folder.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;

using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Data
{
	/// <summary>Driving data: named settings.</summary>
	public class BenchSettings : DrivingData
	{
		public BenchSettings()
		{
			// The column order sets the row shape the tests use: Rows.Add("Gain", 1.0) fills Name,
			// then Value.
			Columns.Add("Name", typeof(string));
			Columns.Add("Value", typeof(double));
		}
	}

	/// <summary>
	/// A host's TM data manager, its file adapter's folder in a temporary folder, its catalog read.
	/// </summary>
	internal sealed class DrivingDataHost : IDisposable
	{
		/// <summary>
		/// The folder is created first so that its path exists before the constructor points the
		/// adapter at it.
		/// </summary>
		public readonly TempFolder Folder = new TempFolder();
		public readonly BaseServiceManager Host = new BaseServiceManager();

		/// <summary>
		/// The directory is set before Refresh so that the first catalog read looks at the new,
		/// empty temporary folder.
		/// </summary>
		public DrivingDataHost()
		{
			((TmDataFileSystemAdapter)Manager.Adapters["Default"]).DrivingDataDirectory = Folder["DrivingData"];
			Manager.Refresh(false);
		}

		/// <summary>
		/// Resolved from the host on each access; the first test checks that this same object also
		/// serves IDrivingDataService.
		/// </summary>
		public TmDataManager Manager
		{
			get { return (TmDataManager)Host.GetService(typeof(TmDataManager)); }
		}

		/// <summary>Creates an instance through the dialog, named as given (the proposed name if null).</summary>
		public TmDataManager.DataInfo Create(Type type, string identifier)
		{
			// The answer is set up before CreateData so that it is already waiting when the form
			// appears. A null identifier keeps the name the form proposes, which is
			// "BenchSettings1" for the first BenchSettings. An empty string is not null, so it is
			// written into the form. Exceptions from CreateData leave this method, which the
			// name-error tests depend on.
			using (Dialogs.WhenShown<CreatePersistedInstanceForm>(form => true, "Create Data Instance", form =>
			{
				if (identifier != null)
				{
					form.NewDataInfo.Identifier = identifier;
				}
			}))
			{
				return Manager.CreateData(null, type);
			}
		}

		/// <summary>
		/// The host is disposed before the folder it was pointed at is deleted.
		/// </summary>
		public void Dispose()
		{
			Host.Dispose();
			Folder.Dispose();
		}
	}

	/// <summary>
	/// Job: driving data instances are created (the "Create Driving Data Instance" dialog), listed, edited (the
	/// table editor), validated and removed through the TM data manager.
	/// </summary>
	public class DrivingDataInstances
	{
		[Fact]
		public void AnInstanceIsCreatedListedEditedValidatedAndRemoved()
		{
			using (DrivingDataHost d = new DrivingDataHost())
			{
				Assert.Same(d.Manager, d.Host.GetService(typeof(IDrivingDataService)));
				int viewChanges = 0;
				d.Manager.DataViewChanged += delegate { viewChanges++; };

				string proposed = null;
				TmDataManager.DataInfo info;
				// The action reads the proposed identifier before overwriting it, then the helper
				// clicks the dialog's create button.
				using (Dialogs.WhenShown<CreatePersistedInstanceForm>(form => true, "Create Data Instance", form =>
				{
					proposed = form.NewDataInfo.Identifier;
					form.NewDataInfo.Identifier = "Bench";
					form.NewDataInfo.Description = "North bench";
				}))
				{
					info = d.Manager.CreateData(null, typeof(BenchSettings));
				}

				Assert.Equal("BenchSettings1", proposed);
				// The instance goes to the "Default" adapter under a key equal to its identifier,
				// and "Internal" is its launch editor.
				Assert.Equal("Default", info.Adapter);
				Assert.Equal("Bench", info.AdapterSpecificKey);
				Assert.Equal("Internal", info.LaunchEditor);
				Assert.Contains("Internal", d.Manager.GetEditorsSupported(info.Adapter, info.AdapterSpecificKey));

				DataView view = d.Manager.CreateView();
				// The filter keeps only driving-data rows, so exactly the one created instance
				// should remain.
				view.RowFilter = "ResourceKind = '" + ResourceKind.DrivingData + "'";
				Assert.Single(view);
				Assert.Equal("Bench", view[0]["Identifier"]);
				Assert.Equal("North bench", view[0]["Description"]);
				Assert.Equal(typeof(BenchSettings).FullName, view[0]["TypeName"]);
				Assert.True(viewChanges > 0);

				// The instance is requested as the base DrivingData but comes back as the stored
				// BenchSettings, so the cast succeeds.
				BenchSettings settings = (BenchSettings)d.Manager.GetDataByKey(info.Adapter, info.AdapterSpecificKey, typeof(DrivingData));
				settings.Rows.Add("Gain", 1.0);
				// Saving a row before editing gives the editor a row 0 to change.
				d.Manager.SetDataByKey(info.Adapter, info.AdapterSpecificKey, settings);

				using (Dialogs.WhenShown<TmDataComponentEditor>(editor => true, "OK", editor => editor.DataTable.Rows[0]["Value"] = 2.5))
				{
					d.Manager.EditData(null, info.Adapter, info.AdapterSpecificKey, "Internal");
				}

				// Reloading from storage shows that OK wrote the edit back: still one row, with
				// Value 2.5 instead of 1.0.
				settings = (BenchSettings)d.Manager.GetDataByKey(info.Adapter, info.AdapterSpecificKey, typeof(BenchSettings));
				Assert.Single(settings.Rows);
				Assert.Equal(2.5, settings.Rows[0]["Value"]);

				LibraryManager.ValidationData validated = null;
				// The list overload of ValidateData reports through ValidationComplete. The
				// handler is attached before the call so that a quick completion is not missed,
				// and the wait is capped at 30 seconds.
				using (ManualResetEvent complete = new ManualResetEvent(false))
				{
					d.Manager.ValidationComplete += (sender, e) => { validated = e.ValidationData; complete.Set(); };
					d.Manager.ValidateData(null, new ArrayList { new TmDataManager.AdapterKeyPair(info.Adapter, info.AdapterSpecificKey, typeof(BenchSettings)) });
					Assert.True(complete.WaitOne(TimeSpan.FromSeconds(30)), "The validation did not complete.");
				}
				Assert.Equal(LibraryManager.ValidationDataStatus.Valid, validated.Status);
				Assert.Equal("Bench", validated.AdapterSpecificKey);

				d.Manager.RemoveDataByKey(info.Adapter, info.AdapterSpecificKey);
				// The unfiltered view is empty, so removal clears the catalog as well as the file
				// on disk.
				Assert.Empty(d.Manager.CreateView());
				Assert.Empty(Directory.GetFiles(d.Folder["DrivingData"]));
			}
		}
	}

	/// <summary>
	/// Rule: Cancel in either dialog leaves the data as they were.
	/// </summary>
	public class DrivingDataDialogCancel
	{
		[Fact]
		public void CancelCreatesNothingAndKeepsNoEdit()
		{
			using (DrivingDataHost d = new DrivingDataHost())
			{
				using (Dialogs.WhenShown<CreatePersistedInstanceForm>(form => true, "Cancel"))
				{
					// Cancel makes CreateData return null and adds no catalog row.
					Assert.Null(d.Manager.CreateData(null, typeof(BenchSettings)));
				}
				Assert.Empty(d.Manager.CreateView());

				TmDataManager.DataInfo info = d.Create(typeof(BenchSettings), null);
				BenchSettings settings = new BenchSettings();
				settings.Rows.Add("Gain", 1.0);
				d.Manager.SetDataByKey(info.Adapter, info.AdapterSpecificKey, settings);

				// The editor changes Value to 7.0 and is then cancelled; the reload below still
				// reads 1.0.
				using (Dialogs.WhenShown<TmDataComponentEditor>(editor => true, "Cancel", editor => editor.DataTable.Rows[0]["Value"] = 7.0))
				{
					d.Manager.EditData(null, info.Adapter, info.AdapterSpecificKey, "Internal");
				}

				settings = (BenchSettings)d.Manager.GetDataByKey(info.Adapter, info.AdapterSpecificKey, typeof(BenchSettings));
				Assert.Equal(1.0, settings.Rows[0]["Value"]);
			}
		}
	}

	/// <summary>
	/// Rule: an instance is created under a name that is a new file name; only data components can be created.
	/// </summary>
	public class DrivingDataCreationErrors
	{
		/// <summary>
		/// Each case first creates "Bench". Creating it again raises DuplicateException. An
		/// identifier with '/' and an empty identifier raise ArgumentException.
		/// </summary>
		[Theory]
		[InlineData("Bench", typeof(DuplicateException))]
		[InlineData("North/Bench", typeof(ArgumentException))]
		[InlineData("", typeof(ArgumentException))]
		public void AnInstanceNeedsANewValidName(string identifier, Type error)
		{
			using (DrivingDataHost d = new DrivingDataHost())
			{
				d.Create(typeof(BenchSettings), "Bench");

				Assert.Throws(error, () => d.Create(typeof(BenchSettings), identifier));
				// A failed create adds nothing; the single row is still the first "Bench".
				Assert.Single(d.Manager.CreateView());
			}
		}

		[Fact]
		public void OnlyDataComponentsCanBeCreated()
		{
			using (DrivingDataHost d = new DrivingDataHost())
			{
				// DataTable is not a data component, so CreateData raises
				// DataComponentSerializationException.
				Assert.Throws<DataComponentSerializationException>(() => d.Manager.CreateData(null, typeof(DataTable)));
			}
		}
	}

	/// <summary>
	/// Rule: an instance is valid if it loads as the type, invalid if it does not (or is missing), indeterminate
	/// if no type is given.
	/// </summary>
	public class DrivingDataValidation
	{
		/// <summary>
		/// The stored BenchSettings validates as itself and as its base DrivingData. It is invalid
		/// as SpecificationData, a missing key is invalid, and a null type gives Indeterminate.
		/// </summary>
		[Theory]
		[InlineData("Bench", typeof(BenchSettings), LibraryManager.ValidationDataStatus.Valid)]
		[InlineData("Bench", typeof(DrivingData), LibraryManager.ValidationDataStatus.Valid)]
		[InlineData("Bench", typeof(SpecificationData), LibraryManager.ValidationDataStatus.Invalid)]
		[InlineData("Missing", typeof(BenchSettings), LibraryManager.ValidationDataStatus.Invalid)]
		[InlineData("Bench", null, LibraryManager.ValidationDataStatus.Indeterminate)]
		public void TheStatusTellsWhetherTheInstanceLoadsAsTheType(string key, Type type, LibraryManager.ValidationDataStatus status)
		{
			using (DrivingDataHost d = new DrivingDataHost())
			{
				d.Create(typeof(BenchSettings), "Bench");

				// This overload returns its ValidationData directly, unlike the list overload,
				// which reports through an event.
				Assert.Equal(status, d.Manager.ValidateData(null, "Default", key, type).Status);
			}
		}
	}

	/// <summary>
	/// Rule: the catalog lists the files of the folder, leaving out files that cannot be read; an asynchronous
	/// refresh raises ManagerRefreshing, then DataViewChanged when done.
	/// </summary>
	public class DrivingDataCatalog
	{
		[Fact]
		public void AnotherHostListsTheStoredInstancesAfterAnAsynchronousRefresh()
		{
			using (DrivingDataHost writer = new DrivingDataHost())
			{
				writer.Create(typeof(BenchSettings), "North");
				writer.Create(typeof(BenchSettings), "South");
				// A malformed file in the folder; the count of 2 below shows that the catalog
				// leaves it out instead of failing.
				File.WriteAllText(writer.Folder["DrivingData/broken.xml"], "<not a data set");

				// A second host with its own manager, pointed at the writer's folder; it does no
				// Refresh of its own.
				using (BaseServiceManager host = new BaseServiceManager())
				{
					TmDataManager manager = (TmDataManager)host.GetService(typeof(TmDataManager));
					((TmDataFileSystemAdapter)manager.Adapters["Default"]).DrivingDataDirectory = writer.Folder["DrivingData"];
					bool refreshing = false;
					manager.ManagerRefreshing += delegate { refreshing = true; };

					using (ManualResetEvent changed = new ManualResetEvent(false))
					{
						// Subscribed before FastRefresh(true) so that completion of the background
						// refresh sets the event.
						manager.DataViewChanged += delegate { changed.Set(); };
						manager.FastRefresh(true);
						Assert.True(changed.WaitOne(TimeSpan.FromSeconds(30)), "The asynchronous refresh did not complete.");
					}

					Assert.True(refreshing);
					DataView view = manager.CreateView();
					// Sorting by Identifier makes the order fixed, so North comes before South.
					view.Sort = "Identifier";
					Assert.Equal(2, view.Count);
					Assert.Equal("North", view[0]["Identifier"]);
					Assert.Equal("South", view[1]["Identifier"]);
				}
			}
		}
	}
}
