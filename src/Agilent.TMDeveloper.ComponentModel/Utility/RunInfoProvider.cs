using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using Agilent.TMDeveloper.ComponentModel.Services;
using Agilent.TMDeveloper.ComponentModel.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Station;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Utility
{
	/// <summary>
	/// The run information of a test run: the results field path the running items write to (pushed and popped as
	/// they open and publish results), the run identifier, the equipment, connections, components and data the
	/// run used, and timings. <see cref="PublishTracking"/> writes what was tracked to the results, in the fields
	/// the tracked result fields (<see cref="TrackedInformationResultField"/> and the fields of its collections) read.
	/// </summary>
	public class RunInfoProvider : IDisposable
	{
		#region Nested Types

		/// <summary>
		/// Reports the progress of the run as trace messages of the <see cref="ProgressBarSwitch"/> category, in the
		/// layouts the <see cref="ProgressBarAdapter"/> reads: the subcategory names the step, the message holds
		/// its ';'-separated fields.
		/// </summary>
		public class ProgressBarInfoClass : IProgressBarInfo
		{
			private static readonly TmTraceSwitch m_progressBarSwitch =
				new TmTraceSwitch("TmProgressBarSwitch", "Progress of the test run, for the progress bar adapters.");

			private readonly RunInfoProvider m_runInfo;

			internal ProgressBarInfoClass(RunInfoProvider runInfo)
			{
				m_runInfo = runInfo;
			}

			/// <summary>
			/// Gets the switch of the progress messages; they are traced when its level is Status or higher.
			/// </summary>
			public static TmTraceSwitch ProgressBarSwitch
			{
				get { return m_progressBarSwitch; }
			}

			/// <summary>
			/// Begins the definition of a category (message: current field path;category).
			/// </summary>
			public void BeginCategory(string categoryName)
			{
				Write("ProgressBeginCategory", m_runInfo.CurrentFieldPath + ";" + categoryName);
			}

			/// <summary>
			/// Adds a sub-category to the category being defined (message: sub-category;percentage).
			/// </summary>
			public void AddCategory(string subCategoryName, int percentage)
			{
				Write("ProgressAddCategory", subCategoryName + ";" + percentage);
			}

			/// <summary>
			/// Ends the definition of the category.
			/// </summary>
			public void EndCategory()
			{
				Write("ProgressEndCategory", string.Empty);
			}

			/// <summary>
			/// Starts a sub-category (message: sub-category).
			/// </summary>
			public void Start(string subCategoryName)
			{
				Write("ProgressStart", subCategoryName);
			}

			/// <summary>
			/// Divides a started sub-category into steps (message: sub-category;steps;status).
			/// </summary>
			public void SetIncrements(string subCategoryName, int numberOfSteps, string status)
			{
				Write("ProgressSetIncrements", subCategoryName + ";" + numberOfSteps + ";" + status);
			}

			/// <summary>
			/// Advances a sub-category by one step (message: sub-category;status).
			/// </summary>
			public void Step(string subCategoryName, string status)
			{
				Write("ProgressStep", subCategoryName + ";" + status);
			}

			/// <summary>
			/// Completes a sub-category (message: sub-category).
			/// </summary>
			public void Complete(string subCategoryName)
			{
				Write("ProgressComplete", subCategoryName);
			}

			/// <summary>
			/// Reports a status text (message: the text).
			/// </summary>
			public void SetStatus(string status)
			{
				Write("ProgressStatus", status);
			}

			/// <summary>
			/// Undoes progress (message: current field path;sub-category;All|Single|Last).
			/// </summary>
			public void Clear(string name, ProgressClear clear)
			{
				Write("ProgressClear", m_runInfo.CurrentFieldPath + ";" + name + ";" + clear);
			}

			private void Write(string subcategory, string message)
			{
				Trace.WriteLineIf(m_progressBarSwitch.Level >= TmTraceLevel.Status,
					new TmTraceEntry(m_runInfo.m_owner, m_progressBarSwitch, TmTraceLevel.Status, message), subcategory);
			}
		}

		/// <summary>
		/// An object the run used, the object that requested it, and the tracked result field that describes it.
		/// </summary>
		private class TrackedItem
		{
			public readonly Type FieldType;
			public readonly object Requestor;
			public readonly object Item;

			public TrackedItem(Type fieldType, object requestor, object item)
			{
				FieldType = fieldType;
				Requestor = requestor;
				Item = item;
			}
		}

		#endregion

		#region Private Members

		private readonly object m_owner;
		private readonly Guid m_runId = Guid.NewGuid();
		private readonly Stack<string> m_fieldPaths = new Stack<string>();
		private readonly List<TrackedItem> m_trackedItems = new List<TrackedItem>();
		private readonly Dictionary<string, DateTime> m_timingStarts = new Dictionary<string, DateTime>();
		private readonly Dictionary<string, TimeSpan> m_timings = new Dictionary<string, TimeSpan>();
		private readonly ProgressBarInfoClass m_progressBarInfo;
		private string m_rootFieldPath = LocatorManipulator.LocatorRoot;
		private string m_currentFieldPath;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the run information of an owner.
		/// </summary>
		/// <param name="owner">The owner: the services are looked up through it, and it writes the tracking to the results.</param>
		public RunInfoProvider(object owner)
		{
			m_owner = owner;
			m_progressBarInfo = new ProgressBarInfoClass(this);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the root field path; the current field path is the root until it is set or pushed.
		/// </summary>
		public string RootFieldPath
		{
			get { return m_rootFieldPath; }
			set { m_rootFieldPath = value; }
		}

		/// <summary>
		/// Gets the identifier of the run.
		/// </summary>
		public Guid RunId
		{
			get { return m_runId; }
		}

		/// <summary>
		/// Gets or sets the results field path the running item writes to.
		/// </summary>
		public string CurrentFieldPath
		{
			get { return m_currentFieldPath ?? m_rootFieldPath; }
			set { m_currentFieldPath = value; }
		}

		/// <summary>
		/// Gets the progress reporting of the run.
		/// </summary>
		public IProgressBarInfo ProgressBarInfo
		{
			get { return m_progressBarInfo; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Enters a field of the current field path.
		/// </summary>
		/// <returns>The new current field path.</returns>
		public string Push(string value)
		{
			return Push(value, false);
		}

		/// <summary>
		/// Enters a field, or a row, of the current field path.
		/// </summary>
		/// <returns>The new current field path.</returns>
		public string Push(string value, bool isRow)
		{
			lock (m_fieldPaths)
			{
				m_fieldPaths.Push(m_currentFieldPath);
				m_currentFieldPath = isRow
					? LocatorManipulator.CombineIndex(CurrentFieldPath, value)
					: LocatorManipulator.CombineLocators(CurrentFieldPath, value);
				return CurrentFieldPath;
			}
		}

		/// <summary>
		/// Leaves the field last entered; at the root, stays there.
		/// </summary>
		/// <returns>The new current field path.</returns>
		public string Pop()
		{
			lock (m_fieldPaths)
			{
				if (m_fieldPaths.Count > 0)
				{
					m_currentFieldPath = m_fieldPaths.Pop();
				}
				return CurrentFieldPath;
			}
		}

		/// <summary>
		/// Tracks a connection a requestor used.
		/// </summary>
		public void TrackConnection(object requestor, object connection)
		{
			Track(typeof(TrackedConnectionResultField), requestor, connection);
		}

		/// <summary>
		/// Tracks equipment (an asset descriptor, or the name of a driver session) a requestor used.
		/// </summary>
		public void TrackEquipment(object requestor, object equipment)
		{
			Track(typeof(TrackedEquipmentResultField), requestor, equipment);
		}

		/// <summary>
		/// Tracks a component a requestor created.
		/// </summary>
		public void TrackComponent(object requestor, object component)
		{
			Track(typeof(TrackedComponentResultField), requestor, component);
		}

		/// <summary>
		/// Tracks data (calibration data among them) a requestor used.
		/// </summary>
		public void TrackData(object requestor, object data)
		{
			Track(data is CalibrationData ? typeof(TrackedCalibrationDataResultField) : typeof(TrackedDataResultField), requestor, data);
		}

		/// <summary>
		/// Starts timing a kind of activity.
		/// </summary>
		public void StartTiming(string timingKind)
		{
			lock (m_timings)
			{
				m_timingStarts[timingKind] = DateTime.Now;
			}
		}

		/// <summary>
		/// Ends timing a kind of activity, adding the time since it was started to its total.
		/// </summary>
		public void EndTiming(string timingKind)
		{
			lock (m_timings)
			{
				DateTime start = m_timingStarts[timingKind];
				m_timingStarts.Remove(timingKind);
				AccumulateTiming(timingKind, DateTime.Now - start);
			}
		}

		/// <summary>
		/// Adds a time to the total of a kind of activity.
		/// </summary>
		public void AccumulateTiming(string timingKind, TimeSpan timeSpan)
		{
			lock (m_timings)
			{
				TimeSpan total;
				m_timings.TryGetValue(timingKind, out total);
				m_timings[timingKind] = total + timeSpan;
			}
		}

		/// <summary>
		/// Writes what was tracked since the last call, and the timing totals, to the results at the current field
		/// path, and publishes it: a TrackedInformation field holding the collections EquipmentInformation,
		/// ConnectionInformation, ComponentInformation, DataInformation and CalibrationDataInformation of tracked
		/// fields, and a TimingInformation field with a total per timing kind.
		/// </summary>
		public void PublishTracking()
		{
			IResultsService results = TmDefaultServiceProvider.GetService<IResultsService>(m_owner);
			if (results == null)
			{
				return;
			}
			List<TrackedItem> trackedItems;
			Dictionary<string, TimeSpan> timings;
			lock (m_trackedItems)
			{
				trackedItems = new List<TrackedItem>(m_trackedItems);
				m_trackedItems.Clear();
			}
			lock (m_timings)
			{
				timings = new Dictionary<string, TimeSpan>(m_timings);
				m_timings.Clear();
			}
			if (trackedItems.Count == 0 && timings.Count == 0)
			{
				return;
			}

			// The owner is the location: the results find the field path through this run information, which
			// follows the fields as they are opened and published.
			results.Open(m_owner, "TrackedInformation", "TrackedInformation", null);
			PublishItems(results, trackedItems, typeof(TrackedEquipmentResultField), TrackedInformationResultField.WellKnownNames.EquipmentInformation, "Equipment");
			PublishItems(results, trackedItems, typeof(TrackedConnectionResultField), TrackedInformationResultField.WellKnownNames.ConnectionInformation, "Connection");
			PublishItems(results, trackedItems, typeof(TrackedComponentResultField), TrackedInformationResultField.WellKnownNames.ComponentInformation, "Component");
			PublishItems(results, trackedItems, typeof(TrackedDataResultField), TrackedInformationResultField.WellKnownNames.DataInformation, "Data");
			PublishItems(results, trackedItems, typeof(TrackedCalibrationDataResultField), TrackedInformationResultField.WellKnownNames.CalibrationDataInformation, "CalibrationData");
			if (timings.Count > 0)
			{
				results.Open(m_owner, "TimingInformation", null, null);
				foreach (KeyValuePair<string, TimeSpan> timing in timings)
				{
					results.AddValue(m_owner, timing.Key, timing.Value, new Attribute[0]);
				}
				results.Publish(m_owner);
			}
			results.Publish(m_owner);
		}

		/// <summary>
		/// Forgets what was tracked and timed.
		/// </summary>
		public void Dispose()
		{
			lock (m_trackedItems)
			{
				m_trackedItems.Clear();
			}
			lock (m_timings)
			{
				m_timingStarts.Clear();
				m_timings.Clear();
			}
		}

		#endregion

		#region Private Methods

		private void Track(Type fieldType, object requestor, object item)
		{
			lock (m_trackedItems)
			{
				foreach (TrackedItem trackedItem in m_trackedItems)
				{
					if (trackedItem.Requestor == requestor && Equals(trackedItem.Item, item))
					{
						return;
					}
				}
				m_trackedItems.Add(new TrackedItem(fieldType, requestor, item));
			}
		}

		/// <summary>
		/// Writes the items tracked for a field type as a collection of fields of that type's kind, each with a value
		/// for every well-known name of the type that the item gives.
		/// </summary>
		private void PublishItems(IResultsService results, List<TrackedItem> trackedItems, Type fieldType, string collectionName, string itemName)
		{
			string kind = fieldType.Name.Substring(0, fieldType.Name.Length - "ResultField".Length);
			int count = 0;
			foreach (TrackedItem trackedItem in trackedItems)
			{
				if (trackedItem.FieldType != fieldType)
				{
					continue;
				}
				if (count == 0)
				{
					results.Open(m_owner, collectionName, null, null);
				}
				count++;
				results.Open(m_owner, itemName + count, kind, null);
				List<object> sources = GetSources(trackedItem);
				foreach (FieldInfo wellKnownName in fieldType.GetNestedType("WellKnownNames").GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
				{
					string name = (string)wellKnownName.GetValue(null);
					object value = GetTrackedValue(name, trackedItem, sources);
					if (value != null)
					{
						results.AddValue(m_owner, name, value, new Attribute[0]);
					}
				}
				results.Publish(m_owner);
			}
			if (count > 0)
			{
				results.Publish(m_owner);
			}
		}

		/// <summary>
		/// The objects whose properties give the fields of a tracked item: the item, and for equipment the station's
		/// manufacturer, calibration and tracking information of it.
		/// </summary>
		private List<object> GetSources(TrackedItem trackedItem)
		{
			List<object> sources = new List<object>();
			if (trackedItem.FieldType == typeof(TrackedEquipmentResultField))
			{
				string acquisitionName = GetAcquisitionName(trackedItem.Item);
				IAssetInformationService assetInformation = TmDefaultServiceProvider.GetService<IAssetInformationService>(m_owner);
				if (acquisitionName != null && assetInformation != null && assetInformation.Contains(acquisitionName))
				{
					sources.Add(assetInformation.GetManufacturerInformation(acquisitionName));
					sources.Add(assetInformation.GetCalibrationStatus(acquisitionName));
					sources.Add(assetInformation.GetTrackingInformation(acquisitionName));
				}
			}
			if (!(trackedItem.Item is string))
			{
				sources.Add(trackedItem.Item);
			}
			return sources;
		}

		private object GetTrackedValue(string name, TrackedItem trackedItem, List<object> sources)
		{
			if (name == TrackedComponentResultField.WellKnownNames.RequestorLocator)
			{
				return trackedItem.Requestor is ITmComponent ? ((ITmComponent)trackedItem.Requestor).Locator : Convert.ToString(trackedItem.Requestor);
			}
			if (name == TrackedComponentResultField.WellKnownNames.AssembleQualifiedName)
			{
				return trackedItem.Item is string ? null : trackedItem.Item.GetType().AssemblyQualifiedName;
			}
			if (name == TrackedComponentResultField.WellKnownNames.Locator)
			{
				return trackedItem.Item is ITmComponent ? ((ITmComponent)trackedItem.Item).Locator : null;
			}
			if (name == TrackedEquipmentResultField.WellKnownNames.AcquisitionName)
			{
				return GetAcquisitionName(trackedItem.Item);
			}
			// The station names these two differently.
			string[] propertyNames = { name };
			if (name == TrackedEquipmentResultField.WellKnownNames.HardwareVersion)
			{
				propertyNames = new string[] { name, "HardwareRevision" };
			}
			else if (name == TrackedEquipmentResultField.WellKnownNames.TrackingInformation)
			{
				propertyNames = new string[] { "TrackingIdentity" };
			}
			foreach (object source in sources)
			{
				foreach (string propertyName in propertyNames)
				{
					object value = GetPropertyValue(source, propertyName);
					if (value != null)
					{
						return value;
					}
				}
			}
			return null;
		}

		private static string GetAcquisitionName(object equipment)
		{
			return equipment as string ?? GetPropertyValue(equipment, "AssetName") as string;
		}

		private static object GetPropertyValue(object source, string propertyName)
		{
			if (source == null)
			{
				return null;
			}
			PropertyDescriptor property = TypeDescriptor.GetProperties(source)[propertyName];
			return property == null ? null : property.GetValue(source);
		}

		#endregion
	}
}
