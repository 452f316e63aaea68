/*
 * Lists the available T&M components in a tool window and passes the user's choice to the designer
 * support service as a toolbox item. Initialize registers the explorer as a service, requires a
 * ComponentManager, optionally attaches to a TmDesignerSupportService and creates the control.
 * When the control loads, a fast refresh runs and SetControlView builds a fresh DataView from the
 * manager, filtered by m_categoryFilter and sorted by category then type name. The view is rebuilt
 * when the manager reports a data view change or the designer service raises a filter request. A
 * selected row becomes a TmToolboxItem, with its interface list parsed from pipe- and
 * semicolon-delimited strings by the static helpers.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Services.Data;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Services.Filters;

namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
    /// <summary>
    ///Represents a explorer for the available T&M components
    /// </summary>
    public class ComponentExplorer : TmExplorer
    {
        #region Private fields
        /// <summary>
        /// DataView RowFilter expression built by SetCategoryFilter; an empty string leaves rows
        /// unfiltered, and it stays empty when no designer service is available.
        /// </summary>
        private string m_categoryFilter = String.Empty;
        /// <summary>
        /// Matches the DefaultValue of 140 declared on DetailRegionHeight.
        /// </summary>
        private int m_detailRegionHeight = 140;
        private ComponentManager m_componentManager;
        private ComponentExplorerControl m_control;
        private TmDesignerSupportService m_designerService;
        /// <summary>
        /// Passed to the control with every new view; null means no parameter filter, which is what
        /// ClearFilter sets.
        /// </summary>
        private ComponentFilterParameters m_filterParameters;
        private InterfaceDisplayFormat m_interfaceDisplayFormat;
        /// <summary>
        /// When true, DataViewChanged skips rebuilding the view.
        /// </summary>
        private bool m_loadingControl;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Instantiates the ComponentExplorer class
        /// </summary>
        public ComponentExplorer()
        {
            // The parameterless form relies on the base class to supply Services, because
            // Initialize looks the ComponentManager up there and throws if it is missing.
            Initialize();
        }

        /// <summary>
        /// Instantiates the ComponentExplorer class
        /// </summary>
        /// <param name="services">A service provider or container</param>
        public ComponentExplorer(IServiceContainer services)
            : base(services)
        {
            Initialize();
        }
        #endregion

        /// <summary>
        /// Gets the ComponentExplorerControl
        /// </summary>
        public override Control ExplorerControl
        {
            get { return m_control; }
        }

        /// <summary>
        ///Gets the GUID of the component explorer tool window
        /// </summary>
        public override Guid ToolWindowGuid
        {
            // Returns the static ComponentToolWindowGuid, so every instance reports the same tool
            // window GUID.
            get { return ComponentToolWindowGuid; }
        }

        /// <summary>
        /// Gets/sets the format for displaying interfaces
        /// </summary>
        [Browsable(false)]
        [DefaultValue(InterfaceDisplayFormat.Name)]
        public InterfaceDisplayFormat InterfaceDisplayFormat
        {
            get { return m_interfaceDisplayFormat; }
            set { }
        }

        /// <summary>
        /// Gets/sets the initial height of the detail panel as the panel is first shown.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(140)]
        public int DetailRegionHeight
        {
            get { return m_detailRegionHeight; }
            set { }
        }

        /// <summary>
        /// Displays the category within the explorer control
        /// </summary>
        public void ShowCategory(String category)
        {
            // Requests made before the control's window handle exists are dropped, not queued.
            if (m_control != null && m_control.IsHandleCreated)
            {
                m_control.ShowCategory(category);
            }
        }

        #region Internal static methods
        internal static String[] Parse(String delimitedStrings)
        {
            // Only input that both starts and ends with a pipe is split. For example "|a;x|b;y|"
            // gives ["a;x", "b;y"], while null, "a|b" or "|a" give an empty array. A lone "|"
            // passes the test and yields one empty string.
            if (delimitedStrings != null && delimitedStrings.StartsWith("|") && delimitedStrings.EndsWith("|"))
            {
                char delimiter = char.Parse("|");
                // TrimStart and TrimEnd remove every leading and trailing pipe, so "||a||" also
                // gives ["a"].
                String trimmedStart = delimitedStrings.TrimStart(delimiter);
                String trimmedEnd = trimmedStart.TrimEnd(delimiter);
                return trimmedEnd.Split(delimiter);
            }
            else
            {
                return new String[0];
            }

        }

        /// <summary>
        /// Keeps the text before the first semicolon: "A.B.C, D;E" gives "A.B.C, D". Without a
        /// semicolon the whole string is returned.
        /// </summary>
        internal static String ParseAqn(String delimitedString)
        {
            String[] trimTypeInfo = delimitedString.Split( char.Parse(";"));
            return trimTypeInfo[0];

        }

        /// <summary>
        /// Keeps the text before the first comma of the part before the semicolon: "A.B.C, D;E"
        /// gives "A.B.C".
        /// </summary>
        internal static String ParseFullName(String delimitedString)
        {
            String[] trimAssyName = ParseAqn(delimitedString).Split(char.Parse(","));
            return trimAssyName[0];
        }

        /// <summary>
        /// Keeps the last dot-separated segment of the full name: "A.B.C, D;E" gives "C".
        /// </summary>
        internal static String ParseShortName(String delimitedString)
        {
            String[] parts = ParseFullName(delimitedString).Split(char.Parse("."));
            return parts[parts.Length-1];
        }

        /// <summary>
        /// Returns the second semicolon segment when there is one ("A, D;E" gives "E"), otherwise
        /// the whole input.
        /// </summary>
        internal static String ParseCodeBase(String delimitedString)
        { 
            String[] trimTypeInfo = delimitedString.Split(char.Parse(";"));
            if (trimTypeInfo.Length > 1)
                return trimTypeInfo[1];
            else
                return delimitedString;
        }

        /// <summary>
        /// Array counterpart of ParseAqn; the result has the same length and index order as the
        /// input, which GetInterfaceToolboxItems depends on.
        /// </summary>
        internal static String[] ParseAqn(String[] delimitedStrings)
        {
            int number = delimitedStrings.Length;
            char delimiter = char.Parse(";");
            String[] aqns = new String[number];
            for (int index = 0; index < number; index++)
            {
                String delimitedString = delimitedStrings[index];
                String[] trimTypeInfo = delimitedString.Split(delimiter);
                aqns[index] = trimTypeInfo[0];
            }
            return aqns;

        }

        /// <summary>
        /// Unlike the single-string ParseCodeBase, this takes the last semicolon segment: "x;y;z"
        /// gives "z" here but "y" there. An entry without a semicolon is returned whole.
        /// </summary>
        internal static String[] ParseCodeBase(String[] delimitedStrings)
        { 
            int number = delimitedStrings.Length;
            char delimiter = char.Parse(";");
            String[] codeBases = new String[number];
            for (int index = 0; index < number; index++)
            {
                String delimitedString = delimitedStrings[index];
                String[] trimTypeInfo = delimitedString.Split(delimiter);
                Array.Reverse(trimTypeInfo);
                codeBases[index] = trimTypeInfo[0];
            }
            return codeBases;
        }
        
        /// <summary>
        /// Takes the trimmed text after the first comma: "A.B, X, Y" gives "X, Y". An entry with no
        /// comma, or with a comma as its last character, leaves its slot null.
        /// </summary>
        internal static String[] ParseAssemblyName(String[] aqns)
        { 
            int number = aqns.Length;
            char delimiter = char.Parse(",");
            String[] assemblyNames = new String[number];
            for (int index = 0; index < number; index++)
            {
                String aqn = aqns[index];
                int comma = aqn.IndexOf(delimiter);
                if (comma >= 0 && (comma+1) < (aqn.Length))
                {
                    assemblyNames[index] = aqn.Substring((comma+1)).Trim();
                }
            }
            return assemblyNames;
        }
        /// <summary>
        /// Keeps the text before the first comma of each entry, so "A.B, X" gives "A.B"; one output
        /// per input, in the same order.
        /// </summary>
        internal static String[] ParseFullName(String[] aqns)
        { 
            int number = aqns.Length;
            char delimiter = char.Parse(",");
            String[] fullNames = new String[number];
            
            for (int index = 0; index < number; index++)
            {
                String[] trimAssyName = aqns[index].Split(delimiter);
                fullNames[index] = trimAssyName[0];
            }
            return fullNames;
        }
        /// <summary>
        /// Reversing the dot-split parts and taking index 0 picks the last segment, so "A.B.C"
        /// gives "C".
        /// </summary>
        internal static String[] ParseShortName(String[] fullNames)
        { 
            int number = fullNames.Length;
            char delimiter = char.Parse(".");
            String[] shortNames = new String[number];
            
            for (int index = 0; index < number; index++)
            {
                String[] parts = fullNames[index].Split(delimiter);
                Array.Reverse(parts);
                shortNames[index] = parts[0];
            }
            return shortNames;
        }
        #endregion

        /// <summary>
        /// Gets the prefix for the explorer tasklist categories
        /// </summary>
        protected override string TaskListPrefix
        {
            get 
            {
                return "T&M Components: ";
            }
        }

        /// <summary>
        /// Gets a fragment with advice for viewing additional diagnostic information.
        /// </summary>
        protected override string TaskListAdvice
        {
            get
            {
                return " (See also T&M Logging, with level set to 'Info'.)";
            }
        }

        /// <summary>
        /// Clears the selected item from the designer support service
        /// </summary>
        public void ClearItem()
        {
            if (m_designerService != null)
            {
                // The null explorer argument clears the selection without naming an owner.
                m_designerService.SetSelectedToolboxItem(null, null);
            }
        }

        /// <summary>
        /// Checks the state of component manager
        /// </summary>
        public bool IsBusy()
        {
            // Delegates to the manager obtained in Initialize.
            return m_componentManager.IsBusy();
        }

        /// <summary>
        /// Initiates a slow refresh
        /// </summary>
        public void RefreshManager()
        {
            // The task list is cleared before the slow refresh starts; RefreshComplete later fills
            // it with that refresh's errors.
            ClearTaskList();
            m_componentManager.Refresh( true );
        }

        /// <summary>
        /// Adds any errors from the component manager to the task list
        /// </summary>
        public void RefreshComplete()
        {
            // Clear, add, then update, so the task list shows only the errors from the latest
            // manager refresh.
            ClearTaskList();
            AddErrors(m_componentManager.RefreshErrors);
            UpdateTaskList();
        }

        /// <summary>
        /// Selects the corresponding item in the designer support service toolbox item
        /// </summary>
        public void SelectItem( DataRowView row )
        {
            if (m_designerService != null)
            {
                ToolboxItem item = CreateToolboxItem(row);
                // Passing this lets SelectedItemUsed recognise events caused by this explorer's
                // own selection.
                m_designerService.SetSelectedToolboxItem(this, item);
            }

        }

        /// <summary>
        /// Clears the filter depending on the ComponentFilterParameters
        /// </summary>
        public void ClearFilter()
        {
            // Returns early when no filter is set, so no view is rebuilt needlessly.
            if (m_filterParameters == null)
                return;
            m_filterParameters = null;
            SetControlView();
            return;
        }

        /// <summary>
        /// Sets a filter depending on the ComponentFilterParameters
        /// </summary>
        /// <param name="filter">The ComponentFilterParameters</param>
        public void SetFilter(ComponentFilterParameters filter)
        {
            // Null is accepted and acts like ClearFilter, except that the view is always rebuilt.
            m_filterParameters = filter;
            SetControlView();
        }

        /// <summary>
        /// Builds a RowFilter over the CategoryFilter and Category columns. With no attributes,
        /// rows marked Prevent or Require are hidden. If any Require attribute exists, only
        /// non-Prevent rows in one of the required categories pass, and Prevent and Allow
        /// attributes are ignored. For example, Require "Foo" and "Bar" give "
        /// CategoryFilter&lt;&gt;'Prevent' AND ( Category='Foo' OR Category='Bar' )". Otherwise
        /// Prevent attributes, then Allow attributes, are combined as below.
        /// </summary>
        private void SetCategoryFilter(ToolboxItemFilterAttribute[] itemFilters)
        {
            // Returning here leaves m_categoryFilter unchanged.
            if (m_designerService == null)
                return;
            if (itemFilters.Length == 0)
            {
                m_categoryFilter = String.Format("NOT( {0}='{1}' OR {0}='{2}' )", "CategoryFilter", ToolboxItemFilterType.Prevent, ToolboxItemFilterType.Require);
                return;
            }

            // The flag is true once the first matching attribute has opened the group, so later
            // matches are joined with OR.
            bool first = false;
            StringBuilder buf =  new StringBuilder();
            foreach(ToolboxItemFilterAttribute itemFilter in itemFilters)
            {
                if(itemFilter.FilterType == ToolboxItemFilterType.Require)
                {
                    if(!first)
                    {
                        buf.Append( String.Format(" {0}<>'{1}' AND ( ", "CategoryFilter", ToolboxItemFilterType.Prevent));
                    }
                    else
                    {
                        buf.Append(" OR ");
                    }
                    buf.Append( String.Format("{0}='{1}'", "Category", itemFilter.FilterString));
                    first = true;
                }
            }

            // The closing parenthesis is added only if a Require group was opened; otherwise the
            // Prevent and Allow branch builds the whole expression.
            if(first)
            {
                buf.Append( " )");
            }
            else
            {
                first = false;
            
                // Prevent attributes give "NOT( CategoryFilter='Require' OR Category='x' OR ...
                // )", hiding Require-marked rows and each prevented category.
                foreach(ToolboxItemFilterAttribute itemFilter in itemFilters)
                {
                    if(itemFilter.FilterType == ToolboxItemFilterType.Prevent)
                    {
                        if(!first)
                        {
                            buf.Append( String.Format("NOT( {0}='{1}' OR ", "CategoryFilter", ToolboxItemFilterType.Require));
                        }
                        else
                        {
                            buf.Append(" OR ");
                        }
                        buf.Append( String.Format("{0}='{1}'", "Category", itemFilter.FilterString));
                        first = true;
                    }
                }
            
                if(first)
                {
                    buf.Append( " )");
                }
                else
                {
                    // With no Prevent attributes, only rows whose own CategoryFilter is Prevent
                    // are hidden.
                    buf.Append( String.Format("{0}<>'{1}'", "CategoryFilter", ToolboxItemFilterType.Prevent));
                }

                first = false;
                // Allow attributes add " AND (CategoryFilter='Allow' OR Category='y' ...)",
                // limiting rows to Allow-marked ones or the allowed categories.
                foreach(ToolboxItemFilterAttribute itemFilter in itemFilters)
                {
                    if(itemFilter.FilterType == ToolboxItemFilterType.Allow)
                    {
                        if(!first)
                        {
                            buf.Append( String.Format(" AND ({0}='{1}' OR ", "CategoryFilter", ToolboxItemFilterType.Allow));
                        }
                        else
                        {
                            buf.Append(" OR ");
                        }
                        buf.Append( String.Format("{0}='{1}'", "Category", itemFilter.FilterString));
                        first = true;
                    }
                }
                if(first)
                {
                    buf.Append(" ) ");
                }
            }
            m_categoryFilter =  buf.ToString();
        }

        /// <summary>
        /// Shows the component explorer
        /// </summary>
        public override void ShowExplorer()
        {
            ShowExplorer(m_control);
        }

        private void DataViewChanged(object sender, DataViewChangeEventArgs e)
        {
            if (m_loadingControl)
            {
                return;
            }

            // Any change to the manager's data rebuilds the whole view, not just the changed rows.
            SetControlView();
        }

        private void ManagerRefreshing(object sender, EventArgs e)
        {
            if (m_control != null)
            {
                // Lets the control show its refreshing state while the manager reloads.
                m_control.TransitionToRefreshingState();
            }
        }

        private void SelectedItemUsed(object sender, TmDesignerSupportServiceEventArgs e)
        {
            // Reacts only to items this explorer selected, since other explorers share the same
            // designer service.
            if (e.TmExplorer == this && m_control != null)
            {
                m_control.ClearSelection();
            }
        }

        private void m_designerService_FilterRequest(object sender, EventArgs e)
        {
            // The parameters and category filter must be updated before SetControlView, which
            // reads both; SetViewSelection runs last so the control can restore its selection in
            // the new view.
            m_filterParameters = m_designerService.ComponentFilterParameters;
            SetCategoryFilter(m_designerService.ToolboxItemFilterAttributes);
            SetControlView();
            SetViewSelection();
        }

        private void Initialize()
        {
            // The explorer registers itself before its dependencies are looked up.
            this.AddService(typeof(ComponentExplorer), this);

            // The null checks keep a second call from adding event handlers twice.
            if (m_componentManager == null)
            { 
                m_componentManager = (ComponentManager)this.Services.GetService(typeof(ComponentManager));
                if (m_componentManager == null)
                { 
                    // The explorer cannot work without a ComponentManager, so a missing one stops
                    // construction.
                    throw new TmException(Resources.ComponentManagerNotAvailable);
                }
                m_componentManager.DataViewChanged += new DataViewChangeEventHandler(DataViewChanged);
                m_componentManager.ManagerRefreshing += new EventHandler(ManagerRefreshing);
            }

            if (m_designerService == null)
            {
                // The designer service is optional; without it, category filtering and toolbox
                // selection are skipped.
                m_designerService = (TmDesignerSupportService)this.Services.GetService(typeof(TmDesignerSupportService));
                if (m_designerService != null)
                {
                    m_filterParameters = m_designerService.ComponentFilterParameters;
                    SetCategoryFilter(m_designerService.ToolboxItemFilterAttributes);
                    m_designerService.SelectedItemUsed += new TmDesignerSupportServiceEventHandler(SelectedItemUsed);
                    m_designerService.FilterRequest += new EventHandler(m_designerService_FilterRequest);
                }
            }

            if (m_control == null)
            {
                // The control is given this explorer; its Load event triggers the first data
                // refresh.
                m_control = new ComponentExplorerControl(this);
                m_control.Load +=new EventHandler(m_control_Load);
            }
        }

        private void m_control_Load(object sender, EventArgs e)
        {
            // The handle exists by Load, so SetControlView below can build the view.
            m_componentManager.FastRefresh( true );
            SetControlView();
        }


        private void SetControlView()
        {
            if (m_control != null && m_control.IsHandleCreated)
            {
                // A new DataView is created on every call, so the row filter and sort are applied
                // fresh each time.
                DataView view = m_componentManager.CreateView();

                view.RowFilter = m_categoryFilter;
                // Gives "Category, TypeName ASC", so rows are grouped by category and ordered by
                // type name within each.
                view.Sort = String.Format("{0}, {1} ASC", "Category", "TypeName");

                m_control.SetView(view, m_filterParameters);
            }
        }

        private void SetViewSelection()
        {
            if (m_control != null && m_control.IsHandleCreated)
            {
                m_control.SetViewSelection();
            }
        }

        /// <summary>
        /// Reads the TypeName, CodeBase, AssemblyName, Interfaces, ITmExecutable, Category and
        /// ResourceKind columns; the casts require non-null values in every column except
        /// Interfaces.
        /// </summary>
        internal TmToolboxItem CreateToolboxItem(DataRowView row)
        {
            string fullName = (string)row["TypeName"];
            TmToolboxItem item = new TmToolboxItem();
            item.SetAssemblyName((string)row["CodeBase"], (string)row["AssemblyName"]);
            item.TypeName = fullName;
            item.DisplayName = GetName(fullName);

            // A DBNull Interfaces column leaves item.Interfaces unset; otherwise entries like
            // "|aqn;codebase|aqn;codebase|" are expanded.
            if(row["Interfaces"] != System.DBNull.Value)
                item.Interfaces = GetInterfaceToolboxItems(Parse((string)row["Interfaces"]));

            item.SupportsITmExecutable = (bool)row["ITmExecutable"];

            item.Category = (string)row["Category"];
            string resourceKind = (string)row["ResourceKind"];
            // A comparison greater than zero against the empty string is true for any non-empty
            // value, so any text marks the item as a resource.
            if(String.Compare(resourceKind, String.Empty) > 0)
            {
                item.IsAResource = true;
                // The parse is case-sensitive and throws ArgumentException if the text names no
                // ResourceKind member.
                item.ResourceKind = (ResourceKind)Enum.Parse(typeof(ResourceKind), resourceKind, false);
            }
            else
            {
                item.IsAResource = false;
            }
            item.Bitmap = GetBitmap();
            return item;
        }

        /// <summary>
        /// The four parsed arrays are parallel to interfaces, so one index selects the code base,
        /// assembly name and full name of the same entry. An assembly name may be null when the
        /// qualified name has no comma.
        /// </summary>
        private TmToolboxItem[] GetInterfaceToolboxItems(String[] interfaces)
        {
            int count = interfaces.Length;
            TmToolboxItem[] items = new TmToolboxItem[count];
            
            String[] codeBases = ParseCodeBase(interfaces);
            String[] aqns = ParseAqn(interfaces);
            String[] assemblyNames = ParseAssemblyName(aqns);
            String[] fullNames = ParseFullName(aqns);
            for (int index = 0; index < count; index++)
            {
                TmToolboxItem item = new TmToolboxItem();
                item.SetAssemblyName(codeBases[index], assemblyNames[index]);
                item.TypeName = fullNames[index];
                items[index] = item;
            }
            return items;
        }
        #region Public static fields

        /// <summary>
        /// The GUID for a component explorer tool window
        /// </summary>
        public static readonly Guid ComponentToolWindowGuid = new Guid("{14FBF2CD-F2A6-4ec7-98B9-A76793A955A5}");
        #endregion
    }

}
