using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using Agilent.TMDeveloper.ComponentModel.Services.Station;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// Design time: the "Configure Services" verb opens the service editor dialog and saves the user's changes.
	/// </summary>
	public class ServiceManagerDesignerTests
	{
		private static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				T found = control as T;
				if (found == null || (match != null && !match(found)))
					found = Find(control, match);
				if (found != null)
					return found;
			}
			return null;
		}

		private static TreeNode Child(TreeNode parent, string text)
		{
			return parent.Nodes.Cast<TreeNode>().Single(node => node.Text == text);
		}

		// Opens the property's editor as the property grid does, and clicks the buttons of its dialog.
		private static object EditInCollectionDialog(object instance, PropertyDescriptor property, params string[] buttons)
		{
			Exception failure = null;
			IWindowsFormsEditorService dialogs = Fake<IWindowsFormsEditorService>.Of((method, args) =>
			{
				Form dialog = (Form)args[0];
				Timer clicker = new Timer { Interval = 100 };
				clicker.Tick += delegate
				{
					clicker.Stop();
					try
					{
						foreach (string text in buttons)
							Find<Button>(dialog, button => button.Text == text).PerformClick();
					}
					catch (Exception e)
					{
						failure = e;
						dialog.DialogResult = DialogResult.Cancel;
					}
				};
				clicker.Start();
				DialogResult result = dialog.ShowDialog();
				clicker.Dispose();
				return result;
			});
			ITypeDescriptorContext context = Fake<ITypeDescriptorContext>.Of((method, args) =>
				method == "get_Instance" ? instance : method == "get_PropertyDescriptor" ? property :
				method == "OnComponentChanging" ? (object)true : method == "GetService" && (Type)args[0] == typeof(IWindowsFormsEditorService) ? dialogs : null);

			object value = ((UITypeEditor)property.GetEditor(typeof(UITypeEditor))).EditValue(context, context, property.GetValue(instance));
			Assert.Null(failure);
			return value;
		}

		[Fact]
		public void ConfigureServicesVerbEditsAdaptersInTheDialogAndSavesTheUserFile()
		{
			using (TempFolder folder = new TempFolder())
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				File.WriteAllText(folder["system.xml"], "<ServiceSystem><EquipmentManager><EquipmentConfigurationAdapters kind='AdapterCollection'>" +
					"<LocalConfiguration><EquipmentConfigurationFile>" + folder["local.xml"] + "</EquipmentConfigurationFile></LocalConfiguration>" +
					"</EquipmentConfigurationAdapters></EquipmentManager></ServiceSystem>");
				BaseServiceManagerDesigner designer = (BaseServiceManagerDesigner)TypeDescriptor.CreateDesigner(mgr, typeof(IDesigner));
				designer.Initialize(mgr);
				designer.SystemConfigurationFile = folder["system.xml"];
				designer.UserConfigurationFile = folder["user.xml"];

				Exception failure = null;
				Timer timer = new Timer { Interval = 100 };
				timer.Tick += delegate
				{
					ServiceManagerDesignerForm form = Application.OpenForms.OfType<ServiceManagerDesignerForm>().FirstOrDefault();
					if (form == null)
						return;
					timer.Stop();
					try
					{
						// The user selects the equipment adapters; in their collection dialog the user adds an adapter
						// and moves it before the built-in one, then sets its file.
						TreeView tree = Find<TreeView>(form);
						tree.SelectedNode = Child(Child(tree.Nodes[0], "EquipmentManager"), "EquipmentConfigurationAdapters");
						object wrapper = Find<PropertyGrid>(form).SelectedObject;
						PropertyDescriptor adapters = TypeDescriptor.GetProperties(wrapper)["Adapters"];
						adapters.SetValue(wrapper, EditInCollectionDialog(wrapper, adapters, "Add", "Up", "OK"));
						EquipmentConfigurationXmlFileAdapter added = (EquipmentConfigurationXmlFileAdapter)((ServiceAdapter[])adapters.GetValue(wrapper))[0];
						added.EquipmentConfigurationFile = folder["added.xml"];

						TreeNode shown = Child(Child(tree.Nodes[0], "EquipmentManager"), "EquipmentConfigurationAdapters");
						Assert.Equal(new[] { "EquipmentConfigurationXmlFileAdapter", "LocalConfiguration" },
							shown.Nodes.Cast<TreeNode>().Select(node => node.Text));
						Find<Button>(form, button => button.Text == "OK").PerformClick();
					}
					catch (Exception e)
					{
						failure = e;
						form.DialogResult = DialogResult.Cancel;
					}
				};
				timer.Start();
				designer.Verbs.Cast<DesignerVerb>().Single(verb => verb.Text == "Configure Services").Invoke();
				timer.Dispose();
				Assert.Null(failure);

				XmlDocument saved = new XmlDocument();
				saved.Load(folder["user.xml"]);
				XmlElement addedElement = (XmlElement)saved.SelectSingleNode(
					"/ServiceSystem/EquipmentManager/EquipmentConfigurationAdapters/EquipmentConfigurationXmlFileAdapter");
				Assert.Equal("add", addedElement.GetAttribute("action"));
				Assert.Equal("0", addedElement.GetAttribute("position"));
				Assert.Equal(folder["added.xml"], addedElement["EquipmentConfigurationFile"].InnerText);
			}
		}
	}
}
