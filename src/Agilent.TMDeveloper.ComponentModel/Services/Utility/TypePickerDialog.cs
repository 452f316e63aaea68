using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Station;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Lets the user pick one of the types of a driver technology (or of the asset descriptors): each type with
	/// its namespace and assembly, and below them the description that the component catalog holds for the type
	/// selected.
	/// </summary>
	internal class TypePickerDialog : Form
	{
		#region Fields
		private readonly ListView m_typeList = new ListView();
		private readonly Label m_descriptionLabel = new Label();
		private readonly Button m_okButton = new Button();
		private readonly Button m_cancelButton = new Button();
		private string m_technologyName = string.Empty;
		private ComponentManager m_componentManager;
		private TypeHolder[] m_driverTypes = new TypeHolder[0];
		#endregion

		/// <summary>
		/// Creates the dialog, with no types to pick from.
		/// </summary>
		public TypePickerDialog()
		{
			m_typeList.Dock = DockStyle.Fill;
			m_typeList.View = View.Details;
			m_typeList.FullRowSelect = true;
			m_typeList.MultiSelect = false;
			m_typeList.HideSelection = false;
			m_typeList.Columns.Add("Type", 170, HorizontalAlignment.Left);
			m_typeList.Columns.Add("Namespace", 190, HorizontalAlignment.Left);
			m_typeList.Columns.Add("Assembly", 170, HorizontalAlignment.Left);
			m_typeList.SelectedIndexChanged += new EventHandler(TypeList_SelectedIndexChanged);
			m_typeList.DoubleClick += new EventHandler(TypeList_DoubleClick);

			m_descriptionLabel.Dock = DockStyle.Bottom;
			m_descriptionLabel.Height = 48;

			m_okButton.Text = "OK";
			m_okButton.DialogResult = DialogResult.OK;
			m_okButton.Enabled = false;
			m_cancelButton.Text = "Cancel";
			m_cancelButton.DialogResult = DialogResult.Cancel;

			FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Height = 36;
			buttonPanel.Controls.Add(m_cancelButton);
			buttonPanel.Controls.Add(m_okButton);

			Controls.Add(m_typeList);
			Controls.Add(m_descriptionLabel);
			Controls.Add(buttonPanel);
			AcceptButton = m_okButton;
			CancelButton = m_cancelButton;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Size = new Size(580, 360);
		}

		#region Properties
		/// <summary>
		/// Gets or sets the name of the technology whose types are offered; it names the dialog.
		/// </summary>
		public string TechnologyName
		{
			get { return m_technologyName; }
			set
			{
				m_technologyName = value;
				Text = "Select a " + value + " Type";
			}
		}

		/// <summary>
		/// Gets or sets the component manager whose catalog describes the types.
		/// </summary>
		public ComponentManager ComponentManager
		{
			get { return m_componentManager; }
			set { m_componentManager = value; }
		}

		/// <summary>
		/// Gets or sets the types offered.
		/// </summary>
		public TypeHolder[] DriverTypes
		{
			get { return m_driverTypes; }
			set
			{
				m_driverTypes = value;
				m_typeList.Items.Clear();
				foreach (TypeHolder holder in m_driverTypes)
				{
					ListViewItem item = new ListViewItem(new string[] { holder.Type.Name, holder.Type.Namespace, holder.Type.AssemblyName });
					item.Tag = holder;
					m_typeList.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Gets the type picked; null when none is selected.
		/// </summary>
		public TypeHolder SelectedDriverType
		{
			get { return m_typeList.SelectedItems.Count == 0 ? null : (TypeHolder)m_typeList.SelectedItems[0].Tag; }
		}
		#endregion

		#region Private methods
		private string GetDescription(TypeHolder holder)
		{
			if (m_componentManager == null)
			{
				return string.Empty;
			}

			DataView view = m_componentManager.CreateView();
			lock (((ICollection)view.DataViewManager).SyncRoot)
			{
				view.RowFilter = "TypeName = '" + holder.Type.FullName.Replace("'", "''") + "'";
				if (view.Count > 0 && view[0]["Description"] != DBNull.Value)
				{
					return (string)view[0]["Description"];
				}
			}
			return string.Empty;
		}

		private void TypeList_SelectedIndexChanged(object sender, EventArgs e)
		{
			TypeHolder holder = SelectedDriverType;
			m_okButton.Enabled = holder != null;
			m_descriptionLabel.Text = holder == null ? string.Empty : GetDescription(holder);
		}

		private void TypeList_DoubleClick(object sender, EventArgs e)
		{
			if (SelectedDriverType != null)
			{
				DialogResult = DialogResult.OK;
			}
		}
		#endregion
	}
}
