using System;
using System.Collections;
using System.ComponentModel.Design;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Services.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	/// <summary>
	/// Provides base functionality for all configuration adapters.
	/// </summary>
	public abstract class EquipmentConfigurationAdapter : ServiceAdapter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationAdapter"/> class.
		/// </summary>
		public EquipmentConfigurationAdapter()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EquipmentConfigurationAdapter"/> class.
		/// </summary>
		public EquipmentConfigurationAdapter(IServiceContainer serviceContainer)
			: base(serviceContainer)
		{
		}

		/// <summary>
		/// Refreshes the adapter's configuration data.
		/// </summary>
        protected internal abstract void Refresh(bool throwException);

		/// <summary>
		/// Gets a value indicating whether this adapter supports IsRefreshMerge processing.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsRefreshMergeSupported
		{
			get
			{
				return m_IsRefreshMergeSupported;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this support for IsSaveMerge processing.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsSaveMergeSupported
		{
			get
			{
				return m_IsSaveMergeSupported;
			}
		}

		/// <summary>
		/// Sets whether this adapter supports IsRefreshMerge processing.
		/// </summary>
		/// <param name="isRefreshMergeSupported">
		///   Whether this adapter supports IsRefreshMerge processing.
		/// </param>
		protected void SetIsRefreshMergeSupported(bool isRefreshMergeSupported)
		{
			m_IsRefreshMergeSupported = isRefreshMergeSupported;
		}

		/// <summary>
		/// Sets whether this adapter supports IsSaveMerge processing.
		/// </summary>
		/// <param name="isSaveMergeSupported">
		///   Whether this adapter supports IsRefreshMerge processing.
		/// </param>
		protected void SetIsSaveMergeSupported(bool isSaveMergeSupported)
		{
			m_IsSaveMergeSupported = isSaveMergeSupported;
		}

		/// <summary>
		/// Gets the list of errors encounterd during serialization/deserialization of configuration data.
		/// </summary>
		protected ArrayList Errors
		{
			get
			{
				return m_Errors;
			}
		}

		/// <summary>
		/// Gets the station manager.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public EquipmentManager EquipmentManager
		{
			get
			{
				// The service is looked up lazily and cached only once found, so a missing
				// EquipmentManager service is looked up again on every access instead of being
				// cached as null.
				if (m_StnMgr == null)
				{
					m_StnMgr = GetService(typeof(EquipmentManager)) as EquipmentManager;
				}

				return m_StnMgr;
			}
		}

		/// <summary>
		/// Sets whether a configuration refresh operation is required or not.
		/// </summary>
		/// <param name="val">True if the configuration is refreshed, false otherwise.</param>
		protected void SetConfigurationRefreshNeeded(bool val)
		{
			// This throws ServiceException when no EquipmentManager service is available.
			CheckStationManager();
			// The flag is inverted: passing true marks the configuration as not refreshed.
			EquipmentManager.Dom.GetConfiguration(this).IsRefreshed = !val;
		}

		/// <summary>
		/// Signals the beginning of a refresh operation.
		/// </summary>
		protected void BeginRefresh()
		{
			// Errors are cleared before the manager check, so a refresh that fails the check still
			// leaves an empty error list.
			Errors.Clear();

			CheckStationManager();

			// Without a Dom the refresh flags are left untouched and no error is raised.
			if (EquipmentManager.Dom != null)
			{
                ConfigurationInfo config = EquipmentManager.Dom.GetConfiguration(this);
				config.IsRefreshing = true;
				config.IsRefreshed = false;
			}
		}

		/// <summary>
		/// Signals the end of a refresh operation.
		/// </summary>
		/// <param name="success">The success of the refresh operation.</param>
		protected void EndRefresh(bool success)
		{
			CheckStationManager();

			if(EquipmentManager.Dom != null)
			{
                ConfigurationInfo config = EquipmentManager.Dom.GetConfiguration(this);
				// The configuration is marked refreshed even after a failed refresh; only the
				// dirty flag depends on success.
				config.IsRefreshing = false;
				config.IsRefreshed = true;

				if (success)
				{
					config.ClearIsDirty();
				}
			}
		}

		/// <summary>
		/// Gets the exceptions that occurred while executing the requested operation.
		/// </summary>
		public Exception[] GetErrors()
		{
			// The caller gets a copy, so clearing Errors later does not empty an array already
			// returned. Every entry in Errors must be an Exception, or CopyTo throws.
			Exception[] errors = new Exception[Errors.Count];
			Errors.CopyTo(errors);
			return errors;
		}

		/// <summary>
		/// Signals the beginning of a save operation.
		/// </summary>
		internal void BeginSave()
		{
			// Unlike BeginRefresh, this neither checks the manager nor touches any configuration
			// flags.
			Errors.Clear();
		}

		/// <summary>
		/// Signals the end of a save operation.
		/// </summary>
		/// <param name="success">The success of the save operation.</param>
		internal void EndSave(bool success)
		{
			CheckStationManager();

			if (EquipmentManager.Dom != null)
			{
                ConfigurationInfo config = EquipmentManager.Dom.GetConfiguration(this);

				// A failed save leaves the configuration dirty.
				if (success)
				{
					config.ClearIsDirty();
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="DataChanged"/> event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnDataChanged(EventArgs e)
		{
			if (DataChanged != null)
			{
				DataChanged(this, e);
			}
		}

		/// <summary>
		/// Occurs when the underlying data of the adapter is changed.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public event EventHandler DataChanged;

		private void CheckStationManager()
		{
			if (EquipmentManager == null)
			{
				throw new ServiceException("EquipmentManager is null.");
			}
		}

		private bool m_IsRefreshMergeSupported = false;
		private bool m_IsSaveMergeSupported = false;
		private EquipmentManager m_StnMgr;

		private readonly ArrayList m_Errors = new ArrayList();
	}
}
