using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// The root designer of a document open in the host: it takes the toolbox item the user picks.
	/// </summary>
	internal sealed class RootDesigner : ComponentDesigner, IRootDesigner, IToolboxUser
	{
		public ToolboxItem Picked;

		public ViewTechnology[] SupportedTechnologies
		{
			get { return new ViewTechnology[0]; }
		}

		public object GetView(ViewTechnology technology)
		{
			return null;
		}

		public bool GetToolSupported(ToolboxItem tool)
		{
			return true;
		}

		public void ToolPicked(ToolboxItem tool)
		{
			Picked = tool;
		}
	}

	/// <summary>
	/// TmDesignerSupportService brokers between the explorers and the host's designers: the selected toolbox
	/// item, drag and drop data, the explorer filters of each root designer and the persisted settings.
	/// </summary>
	public class DesignerSupportTests
	{
		private IDesignerHost m_activeDesigner;

		// A document of the host whose root component has the given root designer.
		private static IDesignerHost Document(RootDesigner designer)
		{
			Component root = new Component();
			return Fake<IDesignerHost>.Of((method, args) => method == "get_RootComponent" ? root : method == "GetDesigner" ? (object)designer : null);
		}

		[Fact]
		public void ItemSelectedInAnExplorerIsPickedByTheActiveDesignerAndUsedUp()
		{
			RootDesigner designer = new RootDesigner();
			m_activeDesigner = Document(designer);
			FakeHost host = new FakeHost();
			host.Services[typeof(IDesignerEventService)] = Fake<IDesignerEventService>.Of((method, args) => method == "get_ActiveDesigner" ? m_activeDesigner : null);

			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
				TmDesignerSupportService support = mgr.TmDesignerSupportService;
				TmExplorer explorer = mgr.EquipmentExplorer;
				TmExplorer usedBy = null;
				support.SelectedItemUsed += (sender, e) => usedBy = e.TmExplorer;

				TmToolboxItem item = new TmToolboxItem();
				support.SetSelectedToolboxItem(explorer, item);
				explorer.ToolPicked();
				Assert.Same(item, designer.Picked);

				support.SelectedToolboxItemUsed();
				Assert.Same(explorer, usedBy);
				Assert.Null(support.GetSelectedToolboxItem());
			}
		}

		[Fact]
		public void WithoutAnExplorerItemTheHostToolboxAnswers()
		{
			ToolboxItem toolboxItem = new ToolboxItem();
			int used = 0;
			FakeHost host = new FakeHost();
			host.Services[typeof(IToolboxService)] = Fake<IToolboxService>.Of((method, args) =>
			{
				if (method == "SelectedToolboxItemUsed")
					used++;
				return method == "GetSelectedToolboxItem" ? toolboxItem : null;
			});

			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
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

				IDataObject text = new DataObject(DataFormats.Text, "text");
				Assert.False(support.IsToolboxItem(text, null));
				Assert.Null(support.ExtractToolboxItem(text, null));
			}
		}

		// The explorers read the filters of the active root designer (internal members) and refilter on FilterRequest.
		[Fact]
		public void ExplorerFiltersFollowTheActiveRootDesigner()
		{
			RootDesigner designerA = new RootDesigner();
			RootDesigner designerB = new RootDesigner();
			IDesignerHost documentA = Document(designerA);
			IDesignerHost documentB = Document(designerB);
			m_activeDesigner = documentA;
			ActiveDesignerEventHandler activeChanged = null;
			DesignerEventHandler disposed = null;
			FakeHost host = new FakeHost();
			IDesignerEventService events = Fake<IDesignerEventService>.Of((method, args) =>
			{
				if (method == "add_ActiveDesignerChanged")
					activeChanged = (ActiveDesignerEventHandler)args[0];
				else if (method == "add_DesignerDisposed")
					disposed = (DesignerEventHandler)args[0];
				return method == "get_ActiveDesigner" ? m_activeDesigner : null;
			});
			host.Services[typeof(IDesignerEventService)] = events;

			using (BaseServiceManager mgr = new BaseServiceManager(host))
			{
				TmDesignerSupportService support = mgr.TmDesignerSupportService;
				PropertyInfo filter = typeof(TmDesignerSupportService).GetProperty("ComponentFilterParameters", BindingFlags.Instance | BindingFlags.NonPublic);
				int requests = 0;
				typeof(TmDesignerSupportService).GetEvent("FilterRequest", BindingFlags.Instance | BindingFlags.NonPublic)
					.GetAddMethod(true).Invoke(support, new object[] { new EventHandler((sender, e) => requests++) });

				ComponentFilterParameters filterA = new ComponentFilterParameters();
				ComponentFilterParameters filterB = new ComponentFilterParameters();
				support.SetExplorerFiltering(designerA, new FilterParameters[] { new ConnectionFilterParameters(), filterA });
				support.SetExplorerFiltering(designerB, new FilterParameters[] { filterB });
				Assert.Equal(2, requests);
				Assert.Same(filterA, filter.GetValue(support, null));

				m_activeDesigner = documentB;
				activeChanged(events, new ActiveDesignerEventArgs(documentA, documentB));
				Assert.Equal(3, requests);
				Assert.Same(filterB, filter.GetValue(support, null));

				disposed(events, new DesignerEventArgs(documentB));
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
				Assert.Equal(3, settings["Level"]);
			}
		}
	}
}
