/*
 * Builds an index of data component types and their stored instances, and sends validate, create,
 * edit, delete, navigate and select requests for those instances to the data managers.
 * BuildRelationships reads the component manager's view for types in four categories and the TM
 * data manager's view for driving data rows, joins them on type name plus assembly name, and swaps
 * a fresh RelationshipCollection into the shared field. Most lookups rebuild that collection
 * before searching it. Initialize wires the managers' view-changed, refreshing and validation
 * events so the control and the validation table, keyed by adapter plus adapter key, follow
 * manager changes.
 */
namespace Agilent.TMDeveloper.ComponentModel.Services.Utility {
  #region Using Directives

  using System;
  using System.Collections;
  using System.Data;
  using System.Drawing.Design;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.ComponentModel.Design;

  using Agilent.TMDeveloper.ComponentModel.Data;
  using Agilent.TMDeveloper.ComponentModel.Services.Properties;
  using Agilent.TMDeveloper.ComponentModel.Services.Data;
  using static Agilent.TMDeveloper.ComponentModel.Services.Data.LibraryManager;

  #endregion

  /// <summary>
  ///   A TM Explorer that displays the relationship between components in the TM Library.
  /// </summary>
  public class DataExplorer : TmExplorer {
    #region Fields

    // Used by the debugging environment to display view
    public static readonly Guid DataToolWindowGuid = new Guid("{F46C9E8F-E11B-4096-B0B0-9964E4B5AAF4}");

    // Validation information
    private readonly Hashtable m_validationData = Hashtable.Synchronized(new Hashtable());

    // Aqn that is used when a typeless DD instance is found
    private const string m_typelessDdAqn = "< unknown driving data type >";

    // Aqn that is used when a typeless CD instance is found
    private const string m_typelessCalAqn = "< unknown calibration data type >";

    // Data for the tool window
    private DataExplorerControl m_control;

    /// <summary>
    /// Replaced as a whole by BuildRelationships, so a reader holding the old reference keeps a
    /// consistent but possibly stale collection.
    /// </summary>
    private RelationshipCollection m_relationshipCollection = new RelationshipCollection();

    /// <summary>
    /// The four collaborators are resolved from services in Initialize; only the component manager
    /// throws when it is missing.
    /// </summary>
    private ComponentManager m_componentManager;
    private CalibrationDataManager m_calibrationDataManager;
    private TmDataManager m_tmDataManager;
    private TmDesignerSupportService m_designerService;

    #endregion

    #region Events

    // Raised when an information into the validation database is received
    public event ValidationCompleteHandler ValidationComplete;

    #endregion

    #region Private Types

    /// <summary>
    /// One data type (type name plus assembly) with its category and the instance rows that belong
    /// to it; a typeless relationship instead collects instance rows whose type matches no known
    /// component.
    /// </summary>
    internal class Relationship {
      #region Fields

      /// <summary>
      /// Filled from a component row by UpdateRelationship, or set to just a type name and category
      /// by the typeless constructors, which leave the assembly name and code base null.
      /// </summary>
      private string m_assemblyName, m_category, m_codeBase, m_typename;
      private readonly ArrayList m_instanceRows = new ArrayList();
      private DataRowView m_componentRow;
      private readonly bool m_typeless;

      #endregion

      #region Constructors

      /// <summary>
      /// Used for types found in the component view; all descriptive fields come from the row.
      /// </summary>
      public Relationship(DataRowView row) {
        UpdateRelationship(row);
      }

      public Relationship(string typename, string category) {
        m_typename = typename;
        m_category = category;
      }

      /// <summary>
      /// Used for the typeless grouping, where the type name is a placeholder text such as
      /// m_typelessDdAqn and Aqn returns it without an assembly part.
      /// </summary>
      public Relationship(string typename, string category, bool typeless) {
        m_typename = typename;
        m_category = category;
        m_typeless = typeless;
      }

      #endregion

      #region Properties

      /// <summary>
      /// ToArray copies into a new array on each call, so callers may iterate the result while
      /// instance rows are added or cleared.
      /// </summary>
      public DataInstance[] InstanceRows {
        get { return ((DataInstance[]) (m_instanceRows.ToArray(typeof (DataInstance)))); }
      }

      public DataRowView ComponentRow {
        get { return m_componentRow; }
      }

      public string AssemblyName {
        get { return m_assemblyName; }
      }

      public string Typename {
        get { return m_typename; }
      }

      /// <summary>
      /// For a typed relationship with type name "A.Foo" and assembly "Lib", this yields "A.Foo,
      /// Lib", which is the key format the collection uses after FriendlyAqn.
      /// </summary>
      public string Aqn {
        get {
          return Typeless ? m_typename : (m_typename + ", " + m_assemblyName);
        }
      }

      public string Category {
        get { return m_category; }
      }

      public string CodeBase {
        get { return m_codeBase; }
      }

      public bool Typeless {
        get { return m_typeless; }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Overwrites every field with the latest row; each cast requires the column to hold a
      /// string, because casting a DBNull value to string throws InvalidCastException.
      /// </summary>
      public void UpdateRelationship(DataRowView row) {
        m_componentRow = row;
        m_typename = ((string) row["TypeName"]);
        m_assemblyName = ((string) row["AssemblyName"]);
        m_category = ((string) row["Category"]);
        m_codeBase = ((string) row["CodeBase"]);
      }

      /// <summary>
      /// Returns the index that ArrayList.Add assigned to the new entry.
      /// </summary>
      public int AddInstanceRow(DataInstance dataInstance) {
        return (m_instanceRows.Add(dataInstance));
      }

      public void ClearInstanceRows() {
        m_instanceRows.Clear();
      }

      #endregion
    }

    /// <summary>
    /// Hashtable of relationships keyed by friendly assembly-qualified name. It is its own
    /// enumerator: GetEnumerator must run before Current, MoveNext or Reset, because m_enumerator
    /// is only set there, and each call restarts the one cursor that all enumerations share.
    /// </summary>
    internal class RelationshipCollection : IEnumerator {
      #region Fields

      private IEnumerator m_enumerator;

      private readonly Hashtable m_relationships =
        Hashtable.Synchronized(new Hashtable());

      #endregion

      #region Properties

      public object SyncRoot {
        get { return m_relationships.SyncRoot; }
      }

      /// <summary>
      /// The key is normalized the same way as in Add, so a full assembly-qualified name and a
      /// short one find the same entry; a missing key yields null from the Hashtable.
      /// </summary>
      public Relationship this[string aqn] {
        get { return ((Relationship) (m_relationships[FriendlyAqn(aqn)])); }
      }

      #endregion

      #region Methods

      public void Reset() {
        m_enumerator.Reset();
      }

      public object Current {
        get {
          // The Hashtable enumerator yields DictionaryEntry pairs, so the value is unwrapped to
          // give callers the Relationship itself.
          DictionaryEntry entry = ((DictionaryEntry) (m_enumerator.Current));
          return ((Relationship) entry.Value);
        }
      }

      public bool MoveNext() {
        return m_enumerator.MoveNext();
      }

      /// <summary>
      /// Only relationships whose category matches exactly are emptied; the relationships
      /// themselves stay in the table.
      /// </summary>
      public void ClearInstances(string category) {
        foreach (Relationship r in m_relationships.Values) {
          if (r.Category == category) {
            r.ClearInstanceRows();
          }
        }
      }

      /// <summary>
      /// Linear scan over every instance of every relationship; the first match in Hashtable order
      /// is returned, and null means no instance has that adapter and key.
      /// </summary>
      public DataInstance FindInstance(string adapter, string adapterSpecificKey) {
        foreach (Relationship r in m_relationships.Values) {
          foreach (DataInstance di in r.InstanceRows) {
            if (di.Adapter == adapter && di.AdapterSpecificKey == adapterSpecificKey) {
              return di;
            }
          }
        }
        return null;
      }

      /// <summary>
      /// Hashtable.Add throws ArgumentException on a duplicate key, which is why BuildRelationships
      /// looks a key up before adding.
      /// </summary>
      public void Add(Relationship relationship) {
        m_relationships.Add(FriendlyAqn(relationship.Aqn), relationship);
      }

      /// <summary>
      /// Keeps only the type name and the simple assembly name. "A.Foo, Lib, Culture=neutral"
      /// becomes "A.Foo, Lib", and a string without a comma, such as the typeless placeholders, is
      /// returned unchanged.
      /// </summary>
      private string FriendlyAqn(string aqn) {
        string[] splits = aqn.Split(',');

        if (splits.Length <= 1) {
          return aqn;
        }

        return splits[0].Trim() + ", " + splits[1].Trim();
      }

      /// <summary>
      /// Captures a fresh Hashtable enumerator and returns this object, so foreach over the
      /// collection drives the Current and MoveNext members above.
      /// </summary>
      public IEnumerator GetEnumerator() {
        m_enumerator = m_relationships.GetEnumerator();
        return this;
      }

      #endregion
    }

    /// <summary>
    /// One stored data row linked to its parent Relationship; the private constructor means
    /// instances only come from CreateFromRow.
    /// </summary>
    internal class DataInstance {
      #region Fields

      private string m_acquisitionName = string.Empty;
      private string m_adapter = string.Empty;
      private string m_adapterSpecificKey = string.Empty;
      private string m_aqn = string.Empty;
      private readonly string m_toolTip = string.Empty;

      private DataExplorer.Relationship m_parent;
      private ResourceKind m_resourceKind;
      private DataRowView m_row;

      #endregion

      #region Constructors

      private DataInstance() {}

      #endregion

      #region Properties

      public DataRowView Row {
        get { return m_row; }
      }

      public string Aqn {
        get { return m_aqn; }
      }

      public string AcquisitionName {
        get { return m_acquisitionName; }
      }

      public string Adapter {
        get { return m_adapter; }
      }

      public string AdapterSpecificKey {
        get { return m_adapterSpecificKey; }
      }

      public string ToolTip {
        get { return m_toolTip; }
      }

      public DataExplorer.Relationship Relationship {
        get { return m_parent; }
      }

      public ResourceKind ResourceKind {
        get { return m_resourceKind; }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Column names are passed in so the caller picks which columns hold the acquisition name,
      /// adapter and key. The aqn is the row's own type and assembly string even for typeless
      /// parents, so later GetType calls resolve from the row rather than from the placeholder.
      /// </summary>
      public static DataExplorer.DataInstance CreateFromRow(DataRowView row, DataExplorer.Relationship r, ResourceKind resourceKind, string aqn, string acquisitionNameColumn,
                                                            string adapterColumn, string adapterSpecificKeyColumn) {
        return (new DataExplorer.DataInstance {
          m_row = row,
          m_aqn = aqn,
          m_acquisitionName = ((string) row[acquisitionNameColumn]),
          m_adapter = ((string) row[adapterColumn]),
          m_adapterSpecificKey = ((string) row[adapterSpecificKeyColumn]),
          m_parent = r,
          m_resourceKind = resourceKind
        });
      }

      #endregion
    }

    /// <summary>
    /// Input element for the batch ValidateData overload, which matches each pair by type name and
    /// then by acquisition name.
    /// </summary>
    [Serializable]
    public struct TypenameAcquisitionNamePair {
      public string AcquisitionName;
      public string Typename;

      public TypenameAcquisitionNamePair(string typename, string acquisitionName) {
        Typename = typename;
        AcquisitionName = acquisitionName;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    ///   Initializes an instance of the DataExplorer class.
    /// </summary>
    public DataExplorer() {
      // Default construction runs the same service lookups and event wiring as the service-based
      // constructor.
      Initialize();
    }

    // This constructor is used when the TMDE asks for services to create an instance of TM Explorer
    public DataExplorer(IServiceContainer services)
      : base(services) {
      // The base class receives the service container before Initialize, which needs it for
      // AddService and GetService.
      Initialize();
    }

    #endregion

    #region Properties

    /// <summary>
    ///   The <see cref="P:System.Windows.Forms.Control"/> of the TM Explorer.
    /// </summary>
    /// <value>The TM Explorer <see cref="System.Windows.Forms.Control"/>.</value>
    public override Control ExplorerControl {
      get { return m_control; }
    }

    /// <summary>
    ///   Returns a <see cref="T:System.Guid"/> used by Visual Studio to identify the window 
    ///   when the window is non-transient.  For example, the Data component editor knows to 
    ///   use the DataExplorer to get information from the component database.
    /// </summary>
    /// <value>A <see cref="T:System.Guid"/>instance equal to <see cref="F:Agilent.TMDeveloper.ComponentModel.Services.Utility.DataExplorer.DataToolWindowGuid"/>.</value>
    /// <seealso cref="P:Agilent.TMDeveloper.ComponentModel.Services.Utility.TmExplorer.ToolWindowGuid"/>
    /// <seealso cref="M:Agilent.TMDeveloper.ComponentModel.Services.Utility.TmExplorer.ShowExplorer(System.Guid)"/>
    public override Guid ToolWindowGuid {
      get { return DataToolWindowGuid; }
    }

    #endregion

    #region Methods

    /// <summary>
    ///   Displays the TM Explorer.
    /// </summary>
    public override void ShowExplorer() {
      // The base overload is handed the control that Initialize created.
      ShowExplorer(m_control);
    }

    /// <summary>
    /// The type is resolved on the calling thread, and the rebuild and validation then run on a
    /// thread-pool thread through the delegate's BeginInvoke. Results arrive later through the data
    /// manager's ValidationComplete event, not as a return value.
    /// </summary>
    public void ValidateData(string typename) {
      Type type = GetType(typename);

      // The interface to BeginInvoke allows for varying numbers of arguments.
      // That's why the following is okay.
      ValidateDataTypeHandler vdth = ValidateData;
      vdth.BeginInvoke(type, typename, null, null);
    }

    private delegate void ValidateDataTypeHandler(Type type, string typename);

    /// <summary>
    /// Runs on the pool thread. Passing false makes the rebuild ask each manager for a FastRefresh
    /// with its asynchronous flag off before the lookup.
    /// </summary>
    private void ValidateData(Type type, string typename) {
      BuildRelationships(false);
      Relationship rel = m_relationshipCollection[typename];

      if (rel != null) {
        ValidateData(rel, type);
      }
    }

    /// <summary>
    /// Each distinct type name is resolved once: three pairs naming two types cause two GetType
    /// calls. Resolution happens here, before the hop to the pool thread.
    /// </summary>
    public void ValidateData(ICollection typenameAcquisitionNamePairs) {
      Hashtable types = new Hashtable();

      foreach (TypenameAcquisitionNamePair tanp in typenameAcquisitionNamePairs) {
        if (!types.ContainsKey(tanp.Typename)) {
          types[tanp.Typename] = GetType(tanp.Typename);
        }
      }

      ValidateDataPairsHandler vdpth = ValidateData;
      vdpth.BeginInvoke(types, typenameAcquisitionNamePairs, null, null);
    }

    private delegate void ValidateDataPairsHandler(Hashtable types, ICollection typenameAcquisitionNamePairs);

    /// <summary>
    /// Groups adapter and key pairs by category, then makes one ValidateData call per category. For
    /// example, two matching Test instances and one DrivingData instance produce two lists and two
    /// calls. Calibration data gets an empty list that is never sent.
    /// </summary>
    private void ValidateData(Hashtable types, ICollection typenameAcquisitionNamePairs) {
      // An entry will be of the form <Category, ArrayList>
      // element in the ArrayList will be of AdapterKeyPair
      Hashtable hash = new Hashtable();

      BuildRelationships(false);

      foreach (TypenameAcquisitionNamePair tanp in typenameAcquisitionNamePairs) {
        Relationship rel = m_relationshipCollection[tanp.Typename];

        if (rel != null) {
          foreach (DataInstance instance in rel.InstanceRows) {
            // Every instance with the requested acquisition name is added, not just the first one.
            if (instance.AcquisitionName == tanp.AcquisitionName) {
              if (!hash.ContainsKey(rel.Category)) {
                hash.Add(rel.Category, new ArrayList());
              }

              switch (rel.Category) {
                case "CalibrationData":
                  // Inside a switch, continue moves on to the next instance of the enclosing
                  // foreach.
                  continue;

                case "DrivingData":
                case "SpecificationData":
                case "Test":
                  ((ArrayList) hash[rel.Category]).Add
                    (new TmDataManager.AdapterKeyPair(instance.Adapter, instance.AdapterSpecificKey, (Type) types[tanp.Typename]));
                  break;
              }
            }
          }
        }
      }

      // Dispatch happens after all pairs are grouped, so each category reaches the data manager in
      // one batch.
      foreach (DictionaryEntry entry in hash) {
        switch ((string) entry.Key) {
          case "CalibrationData":
            // Do nothing
            break;

          case "DrivingData":
          case "SpecificationData":
          case "Test":
            m_tmDataManager.ValidateData(null, (ICollection) entry.Value);
            break;
        }
      }
    }

    /// <summary>
    /// Runs synchronously on the caller's thread and validates only the first instance whose
    /// acquisition name matches.
    /// </summary>
    public void ValidateData(string typename, string acquisitionName) {
      Type type = GetType(typename);

      BuildRelationships(false);
      Relationship rel = m_relationshipCollection[typename];

      if (rel != null) {
        foreach (DataInstance instance in rel.InstanceRows) {
          if (instance.AcquisitionName == acquisitionName) {
            ValidateData(instance, type);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Resolves from the relationship's full assembly-qualified string, which for a typeless
    /// relationship is just the placeholder text.
    /// </summary>
    internal void ValidateData(Relationship rel) {
      Type type = GetType(rel.Aqn);
      ValidateData(rel, type);
    }

    /// <summary>
    /// Collects one AdapterKeyPair per instance, and all of them share the one resolved type, then
    /// sends them in one batched call.
    /// </summary>
    private void ValidateData(Relationship rel, Type type) {
      ArrayList orders = new ArrayList();

      // The rebuild replaces the shared collection, but the loop below walks the instances of the
      // relationship object that was passed in.
      BuildRelationships(false);

      foreach (DataInstance instance in rel.InstanceRows) {
        switch (rel.Category) {
          case "CalibrationData":
            continue;

          case "DrivingData":
          case "SpecificationData":
          case "Test":
            orders.Add
              (new TmDataManager.AdapterKeyPair(instance.Adapter, instance.AdapterSpecificKey, type));
            break;
        }
      }

      switch (rel.Category) {
        case "CalibrationData":
          // Do nothing
          break;

        case "DrivingData":
        case "SpecificationData":
        case "Test":
          m_tmDataManager.ValidateData(null, orders);
          break;
      }
    }

    internal void ValidateData(DataInstance di) {
      Type type = GetType(di.Aqn);
      ValidateData(di, type);
    }

    /// <summary>
    /// Single-instance form; calibration data is passed over and the other three categories go to
    /// the data manager by adapter and key.
    /// </summary>
    private void ValidateData(DataInstance di, Type type) {
      BuildRelationships(false);

      switch (di.Relationship.Category) {
        case "CalibrationData":
          // Do nothing
          break;

        case "DrivingData":
        case "SpecificationData":
        case "Test":
          m_tmDataManager.ValidateData(null, di.Adapter, di.AdapterSpecificKey, type);
          break;
      }
    }

    /// <summary>
    /// Matches on adapter and adapter key, as reported in validation results; nothing is selected
    /// when no instance matches.
    /// </summary>
    public void NavigateTo(LibraryManager.ValidationData validationData) {
      BuildRelationships(false);
      DataInstance instance = m_relationshipCollection.FindInstance(validationData.Adapter, validationData.AdapterSpecificKey);

      if (instance != null) {
        m_control.SelectNode(instance);
      }
    }

    public void NavigateTo(string typename) {
      BuildRelationships(false);
      Relationship rel = m_relationshipCollection[typename];

      if (rel != null) {
        m_control.SelectNode(rel);
      }
    }

    /// <summary>
    /// SelectNode is called for every instance with the given acquisition name, not just the first.
    /// </summary>
    public void NavigateTo(string typename, string acquisitionName) {
      BuildRelationships(false);
      Relationship rel = m_relationshipCollection[typename];

      if (rel != null) {
        foreach (DataInstance instance in rel.InstanceRows) {
          if (instance.AcquisitionName == acquisitionName) {
            m_control.SelectNode(instance);
          }
        }
      }
    }

    /// <summary>
    /// Passing a null explorer and a null item clears whatever toolbox selection the designer
    /// holds.
    /// </summary>
    public void ClearItem() {
      if (m_designerService != null) {
        m_designerService.SetSelectedToolboxItem(null, null);
      }
    }

    /// <summary>
    /// True if any of the three managers reports busy; all three must be non-null here.
    /// </summary>
    public bool IsBusy() {
      return ((m_tmDataManager.IsBusy() ||
               m_calibrationDataManager.IsBusy() ||
               m_componentManager.IsBusy()));
    }

    /// <summary>
    /// Each manager is refreshed with true passed as its flag; the tree is rebuilt when a manager
    /// raises DataViewChanged.
    /// </summary>
    public void RefreshManager() {
      m_componentManager.FastRefresh(true);
      m_tmDataManager.Refresh(true);
      m_calibrationDataManager.Refresh(true);
    }

    /// <summary>
    /// A typeless relationship, or a missing instance, clears the toolbox item while still naming
    /// this explorer as the source.
    /// </summary>
    internal void SelectItem(Relationship rel, DataInstance di) {
      if (m_designerService != null) {
        if (!rel.Typeless && di != null) {
          ToolboxItem tmToolboxItem = CreateToolboxItem(rel, di);
          m_designerService.SetSelectedToolboxItem(this, tmToolboxItem);
        } else {
          m_designerService.SetSelectedToolboxItem(this, null);
        }
      }
    }

    /// <summary>
    /// The key is normalized by the collection, so an unknown type name gives an empty string
    /// instead of an error.
    /// </summary>
    public string CreateData(string assemblyQualifiedName) {
      BuildRelationships(false);
      Relationship rel = m_relationshipCollection[assemblyQualifiedName];

      if (rel != null) {
        return (CreateData(rel));
      }

      return (string.Empty);
    }

    /// <summary>
    /// Resolves the type, asks the data manager to create an instance, rebuilds so the new row can
    /// be found by adapter and key, opens the editor the manager named, and returns that row's
    /// acquisition name. Any exception is shown through IUIService and leads to an empty string.
    /// </summary>
    internal string CreateData(Relationship rel) {
      string acquisitionName;

      try {
        Type type = GetType(rel.Aqn);

        if (type == null) {
          // Thrown only so that the catch below reports it to the user.
          throw (new Exception(string.Format("Unable to obtain type '{0}' - you may have to add a project reference.", rel.Aqn)));
        }

        switch (rel.Category) {
          case "CalibrationData":
            throw new NotImplementedException("Creating calibration data instances is not yet implemented.");

          case "DrivingData":
          case "SpecificationData":
          case "Test":
            TmDataManager.DataInfo di = m_tmDataManager.CreateData(null, type);

            if (di != null) {
              // The new instance is not in the collection until the views are read again, so
              // FindInstance would miss it without this rebuild.
              BuildRelationships(false);
              DataInstance row = m_relationshipCollection.FindInstance(di.Adapter, di.AdapterSpecificKey);

              if (row != null) {
                EditData(row, di.LaunchEditor);
                acquisitionName = row.AcquisitionName;
                return (acquisitionName);
              }
            }

            break;
        }
      } catch (Exception ex) {
        // The error path calls IUIService without a null check.
        IUIService uis = ((IUIService) (GetService(typeof (IUIService))));
        uis.ShowError(null, ex);
      }

      return (string.Empty);
    }

    /// <summary>
    /// The editor name "Internal" selects the in-process table editor; any other name is handed to
    /// the data manager with the instance's adapter and key.
    /// </summary>
    internal void EditData(DataInstance di, string editor) {
      if (editor == "Internal") {
        InternalEditData(di);
      } else {
        switch (di.Relationship.Category) {
          case "CalibrationData":
            throw new NotImplementedException("Editing calibration data instances is not yet implemented.");

          case "DrivingData":
          case "SpecificationData":
          case "Test":
            m_tmDataManager.EditData(null, di.Adapter, di.AdapterSpecificKey, editor);
            break;
        }
      }
    }

    /// <summary>
    /// Removal goes through the data manager by adapter and key.
    /// </summary>
    internal void DeleteData(DataInstance di) {
      switch (di.Relationship.Category) {
        case "CalibrationData":
          throw new NotImplementedException("Deleting calibration data instances is not yet implemented.");

        case "DrivingData":
        case "SpecificationData":
        case "Test":
          m_tmDataManager.RemoveDataByKey(di.Adapter, di.AdapterSpecificKey);
          break;
      }
    }

    /// <summary>
    /// Fetches the stored component, shows it in a modal TmDataComponentEditor, and writes the
    /// result back only when the dialog returns OK. Without IUIService it returns silently. Read
    /// failures suggest the external editor, and write failures are shown as plain errors.
    /// </summary>
    private void InternalEditData(DataInstance di) {
      IUIService uis = ((IUIService) (GetService(typeof (IUIService))));

      if (uis == null) {
        return;
      }

      Type type = GetType(di.Aqn);

      if (type == null) {
        uis.ShowError(null, "Unable to resolve type '" + di.Aqn + "'.");
        return;
      }

      TmDataComponent editData = null;

      try {
        switch (di.Relationship.Category) {
          case "CalibrationData":
            editData = (m_tmDataManager.GetDataByKey(di.Adapter, di.AdapterSpecificKey, type) as TmDataComponent);
            break;

          case "DrivingData":
          case "SpecificationData":
          case "Test":
            editData = (m_tmDataManager.GetDataByKey(di.Adapter, di.AdapterSpecificKey, type) as TmDataComponent);
            break;
        }
      } catch (Exception ex) {
        uis.ShowError(null, ex, "Unable to open internal editor -- use external editor to repair data.");
        return;
      }

      TmDataComponentEditor comp = new TmDataComponentEditor();
      // The edited table is read back from the editor after the dialog closes, and that is the
      // object written with SetDataByKey.
      comp.DataTable = editData;

      if (uis.ShowDialog(null, comp) == DialogResult.OK) {
        editData = (comp.DataTable);

        try {
          switch (di.Relationship.Category) {
            case "CalibrationData":
              m_tmDataManager.SetDataByKey(di.Adapter, di.AdapterSpecificKey, editData);
              break;

            case "DrivingData":
            case "SpecificationData":
            case "Test":
              m_tmDataManager.SetDataByKey(di.Adapter, di.AdapterSpecificKey, editData);
              break;
          }
        } catch (Exception ex) {
          uis.ShowError(null, ex);
        }
      }
    }

    /// <summary>
    /// Tries each resolver in turn and keeps the first non-null type; null is returned when all
    /// three fail, and callers check for it.
    /// </summary>
    private Type GetType(string typename) {
      // We *must* ask the TypeResolutionService before the ShellTypeResolutionService because
      // of a weird resolution conflict with Agilent.TMDeveloper.ComponentModel.Library(.dll) and
      // Agilent.TMDeveloper.ComponentModel.V10.Library(.dll).  For some reason, the conflict is
      // introduced if the instances are polled in the opposite order when working in the context
      // of debugging a DUT (it won't reproduce itself in the test system project).
      Type type = null;
      ITypeResolutionService trs =
        ((ITypeResolutionService) (GetService(typeof (ITypeResolutionService))));

      if (trs != null) {
        type = trs.GetType(typename);
      }

      // If we didn't find it through the type resolution service, perhaps it's an object in one of our assemblies.
      if (type == null) {
        ITmShell shell = ((ITmShell) (GetService(typeof (ITmShell))));

        if (shell != null) {
          type = shell.GetType(typename);
        }
      }

      // Last-ditch effort to resolve type
      if (type == null) {
        // This Type.GetType overload returns null instead of throwing when the name cannot be
        // resolved.
        type = Type.GetType(typename);
      }

      return (type);
    }

    /// <summary>
    /// Editor names come from the data manager for the instance's adapter and key; calibration data
    /// always yields an empty array.
    /// </summary>
    internal string[] GetEditorsSupported(DataInstance di) {
      switch (di.Relationship.Category) {
        case "CalibrationData":
          return new string[0];

        case "DrivingData":
        case "SpecificationData":
        case "Test":
          ArrayList eds =
            new ArrayList(m_tmDataManager.GetEditorsSupported(di.Adapter, di.AdapterSpecificKey));

          // Typeless instances cannot be opened in the internal table editor.
          if (di.Relationship.Typeless) {
            eds.Remove("Internal");
          }

          return ((string[]) (eds.ToArray(typeof (string))));
      }

      return new string[0];
    }

    /// <summary>
    /// Fired when any of the three managers starts refreshing; the control switches to its
    /// refreshing display until SetView runs again.
    /// </summary>
    private void ManagerRefreshing(object sender, EventArgs e) {
      if (m_control != null) {
        m_control.TransitionToRefreshingState();
      }
    }

    /// <summary>
    /// Passing refresh false rebuilds from the current views without asking the managers to refresh
    /// again, then gives the control the new collection and the validation table.
    /// </summary>
    private void DataViewChanged(object sender, DataViewChangeEventArgs e) {
      BuildRelationships(true, false);

      if (m_control != null) {
        m_control.SetView(m_relationshipCollection, m_validationData);
      }
    }

    /// <summary>
    /// The one-argument form always refreshes the managers before rebuilding.
    /// </summary>
    private void BuildRelationships(bool asynchronous) {
      BuildRelationships(asynchronous, true);
    }

    /// <summary>
    /// Optionally refreshes all three managers, then joins component types with driving data
    /// instance rows into a new collection. Only the driving data resource kind is read for
    /// instances, so relationships in other categories end up with no instance rows from this pass.
    /// </summary>
    private void BuildRelationships(bool asynchronous, bool refresh) {
      if (refresh) {
        m_componentManager.FastRefresh(asynchronous);
        m_tmDataManager.FastRefresh(asynchronous);
        m_calibrationDataManager.FastRefresh(asynchronous);
      }

      // Built locally and swapped in at the end, so other code never sees a half-filled
      // collection.
      RelationshipCollection rcoll = new RelationshipCollection();

      // Create test/driving data/calibration data table of all assembly name and type name pairs.
      string cdRowFilter = "Category = 'CalibrationData'";
      cdRowFilter += " OR Category = 'DrivingData'";
      cdRowFilter += " OR Category = 'Test'";
      cdRowFilter += " OR Category = 'SpecificationData'";

      DataView dv = m_componentManager.CreateView();
      dv.RowFilter = (cdRowFilter);

      // Spin through the table, adding them to the collection, but only once
      lock (((ICollection) dv.DataViewManager).SyncRoot) {
        // One relationship per type: when two component rows share type name "A.Foo" and assembly
        // "Lib", the second row updates the first relationship instead of adding a duplicate key.
        foreach (DataRowView drv in dv) {
          string typename = (drv["TypeName"].ToString());
          string assemblyName = (drv["AssemblyName"].ToString());
          // FriendlyAqn trims any extra assembly-name parts from this key, so it lines up with the
          // keys built from instance rows.
          string aqn = (typename + ", " + assemblyName);
          Relationship relationship = rcoll[aqn];

          if (relationship == null) {
            rcoll.Add(new Relationship(drv));
          } else {
            relationship.UpdateRelationship(drv);
          }
        }

        // Now get the DD instances and assign them to their parent typename
        DataView ddview = m_tmDataManager.CreateView();
        // The enum value's name forms the filter text, so only rows whose ResourceKind column
        // holds the driving data name are read.
        ddview.RowFilter = ("ResourceKind = '" + ResourceKind.DrivingData + "'");

        // Spin through the DD instance records, assigning them to their parent
        lock (((ICollection) ddview.DataViewManager).SyncRoot) {
          foreach (DataRowView drv in ddview) {
            // Concatenating the column objects calls ToString on them, so a DBNull column adds an
            // empty string instead of throwing.
            string aqn = (drv["TypeName"]) + ", " + (drv["AssemblyName"]);
            Relationship relationship = rcoll[aqn];

            if (relationship == null) {
              // Instances whose type is missing from the component view all go into one typeless
              // driving data relationship, created the first time one is needed.
              relationship = rcoll[m_typelessDdAqn];

              if (relationship == null) {
                relationship = new Relationship(m_typelessDdAqn, "DrivingData", true);
                rcoll.Add(relationship);
              }
            }

            if (relationship != null) {
              // Each instance takes its acquisition name, adapter and key from the Identifier,
              // Adapter and AdapterKey columns.
              relationship.AddInstanceRow(DataInstance.CreateFromRow(drv, relationship, ResourceKind.DrivingData, aqn, "Identifier", "Adapter", "AdapterKey"));
            }
          }
        }
      }

      // Now save the newly created relationship collection
      lock (m_relationshipCollection.SyncRoot) {
        // The swap runs under the old collection's lock, which is the same object SyncRoot returns
        // to other code.
        m_relationshipCollection = rcoll;
      }
    }

    /// <summary>
    /// Clears the tree selection only when the designer used an item that this explorer supplied;
    /// the handle check stops it from touching a control that has not been created yet.
    /// </summary>
    private void SelectedItemUsed(object sender, TmDesignerSupportServiceEventArgs e) {
      if (e.TmExplorer == this && m_control != null && m_control.IsHandleCreated) {
        m_control.ClearSelection();
      }
    }

    private void m_designerService_ClearFilterRequest(object sender, EventArgs e) {}

    #region Misc

    // Initialize the DataExplorer
    private void Initialize() {
      // Map the DataExplorer type to this instance
      AddService(typeof (DataExplorer), this);

      // Get the data manager - we need a reference so that we can create views
      if (m_tmDataManager == null) {
        // Each null check means a manager is looked up and subscribed to at most once per
        // explorer.
        m_tmDataManager =
          ((TmDataManager) (GetService(typeof (TmDataManager))));

        if (m_tmDataManager != null) {
          m_tmDataManager.DataViewChanged += DataViewChanged;
          m_tmDataManager.ManagerRefreshing += ManagerRefreshing;
          // Only the TM data manager's validation results are forwarded; the calibration manager
          // feeds only view and refresh events.
          m_tmDataManager.ValidationComplete += m_tmDataManager_ValidationComplete;
        }
      }

      // Get the calibration data manager - we need a reference so that we can create views
      if (m_calibrationDataManager == null) {
        m_calibrationDataManager =
          ((CalibrationDataManager) (GetService(typeof (CalibrationDataManager))));

        if (m_calibrationDataManager != null) {
          m_calibrationDataManager.DataViewChanged += DataViewChanged;
          m_calibrationDataManager.ManagerRefreshing += ManagerRefreshing;
        }
      }

      // Get the component manager - we need a reference so that we can create views
      if (m_componentManager == null) {
        // The component manager is required because every rebuild reads its view, so construction
        // fails with a resource message when it is absent.
        m_componentManager =
          ((ComponentManager) Services.GetService(typeof (ComponentManager)));

        if (m_componentManager == null) {
          throw (new Exception(Resources.ComponentManagerNotAvailable));
        }

        m_componentManager.DataViewChanged += DataViewChanged;
        m_componentManager.ManagerRefreshing += ManagerRefreshing;
      }

      if (m_designerService == null) {
        m_designerService =
          ((TmDesignerSupportService) Services.GetService(typeof (TmDesignerSupportService)));

        if (m_designerService != null) {
          m_designerService.SelectedItemUsed += SelectedItemUsed;
          m_designerService.ClearFilterRequest += m_designerService_ClearFilterRequest;
        }
      }

      // Default tool window layout
      if (m_control == null) {
        // The tree is first filled on the control's Load event rather than here.
        m_control = new DataExplorerControl(this);
        m_control.Load += m_control_Load;
      }
    }

    /// <summary>
    /// The first build refreshes the managers with the asynchronous flag set and then gives the
    /// control its initial view.
    /// </summary>
    private void m_control_Load(object sender, EventArgs e) {
      BuildRelationships(true);
      m_control.SetView(m_relationshipCollection, m_validationData);
    }

    /// <summary>
    /// The toolbox item carries both the type (code base, assembly, type name, category) and the
    /// chosen instance (acquisition name, resource kind) and is marked as a resource.
    /// </summary>
    private TmToolboxItem CreateToolboxItem(Relationship rel, DataInstance di) {
      TmToolboxItem tmToolboxItem = new TmToolboxItem();

      if (rel != null) {
        tmToolboxItem.SetAssemblyName(rel.CodeBase, rel.AssemblyName);
        tmToolboxItem.TypeName = rel.Typename;
        tmToolboxItem.DisplayName = GetName(rel.Typename);
        tmToolboxItem.Category = rel.Category;
      }

      if (di != null) {
        tmToolboxItem.AcquisitionName = di.AcquisitionName;
        tmToolboxItem.ResourceKind = di.ResourceKind;
      }

      tmToolboxItem.IsAResource = true;
      tmToolboxItem.Bitmap = GetBitmap();

      return tmToolboxItem;
    }

    /// <summary>
    /// Stores the result under adapter concatenated with adapter key, so adapter "X" and key "42"
    /// give "X42" and a newer result for the same pair replaces the older one. It then updates the
    /// control and raises this explorer's own event with new arguments that wrap the same data.
    /// </summary>
    private void m_tmDataManager_ValidationComplete(object sender, ValidationCompleteArgs args) {
      ValidationData vD = args.ValidationData;

      lock (m_validationData.SyncRoot) {
        m_validationData[vD.Adapter + vD.AdapterSpecificKey] = vD;
      }

      if (m_control != null) {
        m_control.UpdateValidationData(vD);
      }

      OnValidationComplete(new ValidationCompleteArgs(args.ValidationData));
    }

    private void OnValidationComplete(ValidationCompleteArgs args) {
      // Raised only when at least one handler is attached, which keeps the invocation from
      // throwing NullReferenceException.
      if (ValidationComplete != null) {
        ValidationComplete(this, args);
      }
    }

    #endregion

    #endregion
  }
}
