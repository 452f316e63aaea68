/*
 * Drives the design-time path of BaseServiceManager: the designer is made through TypeDescriptor,
 * given a system and a user file, and its "Configure Services" verb is invoked while
 * Dialogs.WhenShown waits for the ServiceManagerDesignerForm. Inside that form the test selects
 * the adapter collection in the tree. It then edits the Adapters property through the collection
 * editor that EditInCollectionDialog opens with faked host services. Afterwards the saved user
 * file must hold the added adapter. The Fake proxies answer each interface call from a lambda of
 * method name and arguments, so only the calls the editor makes need real answers.
 */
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
		/// <summary>
		/// Single throws when no child, or more than one child, has the text, so a tree of the
		/// wrong shape fails here.
		/// </summary>
		private static TreeNode Child(TreeNode parent, string text)
		{
			return parent.Nodes.Cast<TreeNode>().Single(node => node.Text == text);
		}

		// Opens the property's editor as the property grid does, and clicks the buttons of its dialog.
		private static object EditInCollectionDialog(object instance, PropertyDescriptor property, params string[] buttons)
		{
			// Every call on this fake treats its first argument as the dialog form and shows it
			// modally. While the form is shown, the buttons are clicked in the given order, and
			// its DialogResult is returned.
			IWindowsFormsEditorService dialogs = Fake<IWindowsFormsEditorService>.Of((method, args) =>
			{
				Form dialog = (Form)args[0];
				using (Dialogs.WhenShown<Form>(form => form == dialog, form =>
				{
					foreach (string text in buttons)
						Dialogs.Click(form, text);
				}))
				{
					return dialog.ShowDialog();
				}
			});
			// Answers by member name: the edited object and property, true for OnComponentChanging
			// so the edit goes ahead, the editor service only when GetService asks for
			// IWindowsFormsEditorService, and null for every other call; the (object)true cast
			// gives the conditional chain one type.
			ITypeDescriptorContext context = Fake<ITypeDescriptorContext>.Of((method, args) =>
				method == "get_Instance" ? instance : method == "get_PropertyDescriptor" ? property :
				method == "OnComponentChanging" ? (object)true : method == "GetService" && (Type)args[0] == typeof(IWindowsFormsEditorService) ? dialogs : null);

			// The context also serves as the service provider; the editor returns the edited
			// value, which the caller writes back itself with SetValue.
			return ((UITypeEditor)property.GetEditor(typeof(UITypeEditor))).EditValue(context, context, property.GetValue(instance));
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
				// The designer is initialized with the component before its files are set and its
				// verbs are read, as a design host would do.
				BaseServiceManagerDesigner designer = (BaseServiceManagerDesigner)TypeDescriptor.CreateDesigner(mgr, typeof(IDesigner));
				designer.Initialize(mgr);
				designer.SystemConfigurationFile = folder["system.xml"];
				designer.UserConfigurationFile = folder["user.xml"];

				// The handler runs while the form is open, so the tree and grid it reads are the
				// live ones.
				using (Dialogs.WhenShown<ServiceManagerDesignerForm>(form => true, "OK", form =>
				{
					// The user selects the equipment adapters; in their collection dialog the user adds an adapter
					// and moves it before the built-in one, then sets its file.
					TreeView tree = Dialogs.Controls<TreeView>(form).First();
					tree.SelectedNode = Child(Child(tree.Nodes[0], "EquipmentManager"), "EquipmentConfigurationAdapters");
					object wrapper = Dialogs.Controls<PropertyGrid>(form).First().SelectedObject;
					PropertyDescriptor adapters = TypeDescriptor.GetProperties(wrapper)["Adapters"];
					// "Add" appends a new adapter, "Up" moves it above LocalConfiguration and "OK"
					// accepts, so the added adapter is at index 0.
					adapters.SetValue(wrapper, EditInCollectionDialog(wrapper, adapters, "Add", "Up", "OK"));
					EquipmentConfigurationXmlFileAdapter added = (EquipmentConfigurationXmlFileAdapter)((ServiceAdapter[])adapters.GetValue(wrapper))[0];
					added.EquipmentConfigurationFile = folder["added.xml"];

					// The node is looked up again after the edit, so the assertion sees the tree
					// in the new adapter order, with the added adapter shown by its type name.
					TreeNode shown = Child(Child(tree.Nodes[0], "EquipmentManager"), "EquipmentConfigurationAdapters");
					Assert.Equal(new[] { "EquipmentConfigurationXmlFileAdapter", "LocalConfiguration" },
						shown.Nodes.Cast<TreeNode>().Select(node => node.Text));
				}))
				{
					// Invoke returns after the modal form closes; the user file is read right
					// afterwards, so it must be written by then.
					designer.Verbs.Cast<DesignerVerb>().Single(verb => verb.Text == "Configure Services").Invoke();
				}

				XmlDocument saved = new XmlDocument();
				saved.Load(folder["user.xml"]);
				// The added adapter is saved under its type name, with action "add" and position
				// "0", the index it was moved to.
				XmlElement addedElement = (XmlElement)saved.SelectSingleNode(
					"/ServiceSystem/EquipmentManager/EquipmentConfigurationAdapters/EquipmentConfigurationXmlFileAdapter");
				Assert.Equal("add", addedElement.GetAttribute("action"));
				Assert.Equal("0", addedElement.GetAttribute("position"));
				Assert.Equal(folder["added.xml"], addedElement["EquipmentConfigurationFile"].InnerText);
			}
		}
	}
}
