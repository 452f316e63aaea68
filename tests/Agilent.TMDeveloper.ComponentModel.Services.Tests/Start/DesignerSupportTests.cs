/*
 * Exercises TmDesignerSupportService through a BaseServiceManager, mostly one built over a
 * TestShell whose services and designers the tests control. The cases cover falling back to the
 * shell's toolbox service and packing a toolbox item into drag data. They also cover following the
 * active root designer's filters through internal members reached by reflection, and saving
 * settings with one manager and loading them into a new one.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// TmDesignerSupportService brokers between the explorers and the host's designers: the host's toolbox item
	/// when no explorer has one (an explorer's item picked by the designer is Explorers.ComponentExplorerTests'),
	/// drag and drop data, the explorer filters of each root designer and the persisted settings.
	/// </summary>
	public class DesignerSupportTests
	{
		[Fact]
		public void WithoutAnExplorerItemTheHostToolboxAnswers()
		{
			ToolboxItem toolboxItem = new ToolboxItem();
			int used = 0;
			using (TestShell host = new TestShell())
			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
				// The fake answers calls by method name: it returns the item for
				// GetSelectedToolboxItem, counts SelectedToolboxItemUsed, and returns null for
				// anything else.
				host.Services[typeof(IToolboxService)] = Fake<IToolboxService>.Of((method, args) =>
				{
					if (method == "SelectedToolboxItemUsed")
						used++;
					return method == "GetSelectedToolboxItem" ? toolboxItem : null;
				});

				TmDesignerSupportService support = mgr.TmDesignerSupportService;
				Assert.Same(toolboxItem, support.GetSelectedToolboxItem());
				support.SelectedToolboxItemUsed();
				Assert.Equal(1, used);
			}
		}

		[Fact]
		public void DragDataCarriesTheToolboxItem()
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				TmDesignerSupportService support = mgr.TmDesignerSupportService;
				TmToolboxItem item = new TmToolboxItem();

				IDataObject data = support.CreateDataObject(item);
				Assert.True(support.IsToolboxItem(data, null));
				Assert.Same(item, support.ExtractToolboxItem(data, null));

				// Plain text data holds no toolbox item, so the check is false and extraction
				// gives null.
				IDataObject text = new DataObject(DataFormats.Text, "text");
				Assert.False(support.IsToolboxItem(text, null));
				Assert.Null(support.ExtractToolboxItem(text, null));
			}
		}

		// The explorers read the filters of the active root designer (internal members) and refilter on FilterRequest.
		[Fact]
		public void ExplorerFiltersFollowTheActiveRootDesigner()
		{
			using (TestShell host = new TestShell())
			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
				PickingDesigner designerA = host.Open();
				PickingDesigner designerB = host.Open();
				host.ActiveDesigner = designerA.Document;
				TmDesignerSupportService support = mgr.TmDesignerSupportService;
				PropertyInfo filter = typeof(TmDesignerSupportService).GetProperty("ComponentFilterParameters", BindingFlags.Instance | BindingFlags.NonPublic);
				int requests = 0;
				// The event is internal, so its add accessor is invoked through reflection to
				// count how often FilterRequest is raised.
				typeof(TmDesignerSupportService).GetEvent("FilterRequest", BindingFlags.Instance | BindingFlags.NonPublic)
					.GetAddMethod(true).Invoke(support, new object[] { new EventHandler((sender, e) => requests++) });

				ComponentFilterParameters filterA = new ComponentFilterParameters();
				ComponentFilterParameters filterB = new ComponentFilterParameters();
				// Designer A's filters put a ConnectionFilterParameters ahead of filterA, yet the
				// property is expected to return filterA, the component filter.
				support.SetExplorerFiltering(designerA, new FilterParameters[] { new ConnectionFilterParameters(), filterA });
				support.SetExplorerFiltering(designerB, new FilterParameters[] { filterB });
				// Each SetExplorerFiltering call raises one request, and activating designer B
				// below raises a third.
				Assert.Equal(2, requests);
				Assert.Same(filterA, filter.GetValue(support, null));

				host.ActiveDesigner = designerB.Document;
				Assert.Equal(3, requests);
				Assert.Same(filterB, filter.GetValue(support, null));

				// Once the active designer B closes, the property is expected to be null.
				host.Close(designerB.Document);
				Assert.Null(filter.GetValue(support, null));
			}
		}

		[Fact]
		public void SettingsAreSavedAndReadBack()
		{
			System.Xml.XmlDocument saved;
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				mgr.TmDesignerSupportService.Settings["PropertyName"] = "From Equipment Explorer Control";
				mgr.TmDesignerSupportService.Settings["Level"] = 3;
				saved = mgr.Save();
			}

			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				mgr.LoadUserConfiguration(saved);
				IDictionary settings = mgr.TmDesignerSupportService.Settings;
				Assert.Equal(2, settings.Count);
				Assert.Equal("From Equipment Explorer Control", settings["PropertyName"]);
				// Assert.Equal compares the int 3 with the stored value, so the setting must come
				// back as an int and not as text.
				Assert.Equal(3, settings["Level"]);
			}
		}
	}
}
