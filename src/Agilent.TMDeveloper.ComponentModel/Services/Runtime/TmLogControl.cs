/*
 * A Windows Forms control that records trace messages routed through a ResultsManager and lets the
 * user start and stop capture, inspect entries, copy them, save them and reload them. The nested
 * TmLogAdapter is registered with the manager, and its WriteTrace raises WriteLog. The handler for
 * that event passes the entry to the UI thread, where AddLogEntry appends a ListView item and a
 * row in a three-table DataSet: a LogEntry row plus optional Exception and StackFrame child rows
 * keyed by LogEntryID. List items and LogEntry rows are kept in the same order, so a selected item
 * finds its row by index, and GetSelectedItems builds DetailViewItem objects for the property grid
 * and the clipboard. The DataSet is written to XML by Save and read back by Open, and m_isLogging
 * gates capture and drives the toolbar state.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Options;
using Agilent.TMDeveloper.ComponentModel.Serialization;
using Agilent.TMDeveloper.ComponentModel.Services.Configuration;
using Agilent.TMDeveloper.ComponentModel.Services.Utility;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using System.Runtime.InteropServices;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
    /// <summary>
    /// Provides a UI form for logging messages
    /// </summary>
    public class TmLogControl : UserControl
    {
        #region Nested Class

        /// <summary>
        /// Represents a log entry of every type. Fields that are not initialized store null.
        /// </summary>
        [Serializable]
        protected class DetailViewItem
        {
            /// <summary>
            /// Every field is set only by a constructor. The shorter constructor leaves the
            /// exception and stack-frame fields null, and the property grid shows those as empty.
            /// </summary>
            readonly string m_caller;

            readonly string m_category;

            readonly string m_exceptionInnerException;

            readonly string m_exceptionMessage;

            readonly string m_exceptionSource;

            readonly string m_exceptionStackTrace;

            readonly string m_exceptionTargetSite;

            readonly string m_level;

            readonly string m_message;

            readonly string m_stackFrameColumnNumber;

            readonly string m_stackFrameFileName;

            readonly string m_stackFrameLineNumber;

            readonly string m_stackFrameMethodName;

            readonly string m_subcategory;

            readonly string m_timeStamp;

            /// <summary>
            /// Instantiates an instance of a log entry.
            /// </summary>
            public DetailViewItem(string timeStamp, string level, string message, string caller, string category, string subcategory)
            {
                m_timeStamp = timeStamp;
                m_level = level;
                m_message = message;
                m_caller = caller;
                m_category = category;
                m_subcategory = subcategory;
            }

            /// <summary>
            /// Instantiates an instance of a log entry.
            /// </summary>
            public DetailViewItem(string timeStamp, string level, string message, string caller, string category, string subcategory, string exceptionTargetSite, string exceptionSource, string exceptionStackTrace, string exceptionMessage, string exceptionInnerException, string stackFrameMethodName, string stackFrameFileName, string stackFrameLineNumber, string stackFrameColumnNumber)
            {
                // The values arrive already converted to strings by GetSelectedItems. A null marks
                // an entry that has no Exception row or no StackFrame row.
                m_timeStamp = timeStamp;
                m_level = level;
                m_message = message;
                m_caller = caller;
                m_category = category;
                m_subcategory = subcategory;
                m_exceptionTargetSite = exceptionTargetSite;
                m_exceptionSource = exceptionSource;
                m_exceptionStackTrace = exceptionStackTrace;
                m_exceptionMessage = exceptionMessage;
                m_exceptionInnerException = exceptionInnerException;
                m_stackFrameMethodName = stackFrameMethodName;
                m_stackFrameFileName = stackFrameFileName;
                m_stackFrameLineNumber = stackFrameLineNumber;
                m_stackFrameColumnNumber = stackFrameColumnNumber;
            }

            /// <summary>
            /// Gets or sets a value representing the entry's timestamp.
            /// </summary>
            /// <value>A value representing the entry's timestamp.</value>
            [Category("Details")]
            public string TimeStamp
            {
                // The setter below is empty, so the PropertyGrid lists the property as editable
                // but discards any edit, and the stored value stays unchanged; the same holds for
                // every property below.
                get
                {
                    return m_timeStamp;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the trace level.
            /// </summary>
            /// <value>A value representing the trace level.</value>
            [Description("Level")]
            [Category("Details")]
            public string Level
            {
                get
                {
                    return m_level;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the trace message.
            /// </summary>
            /// <value>A value representing the trace message.</value>
            [Description("Message")]
            [Category("Details")]
            public string Message
            {
                get
                {
                    return m_message;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the calling method.
            /// </summary>
            /// <value>A value representing the calling method.</value>
            [Description("Caller")]
            [Category("Details")]
            public string Caller
            {
                get
                {
                    return m_caller;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the category.
            /// </summary>
            /// <value>A value representing the category.</value>
            [Category("Details")]
            public string Category
            {
                get
                {
                    return m_category;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the subcategory.
            /// </summary>
            /// <value>A value representing the subcategory.</value>
            [Category("Details")]
            public string Subcategory
            {
                get
                {
                    return m_subcategory;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the member or constructor that threw the current exception.
            /// </summary>
            /// <value>A value representing the member or constructor that threw the current exception.</value>
            [Category("Exception")]
            public string TargetSite
            {
                get
                {
                    return m_exceptionTargetSite;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the source of the exception.
            /// </summary>
            /// <value>A value representing the source of the exception.</value>
            [Category("Exception")]
            public string Source
            {
                get
                {
                    return m_exceptionSource;
                }

                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing  the stack trace of the exception.
            /// </summary>
            /// <value>A value representing the stack trace of the exception.</value>
            [Category("Exception")]
            public string StackTrace
            {
                get
                {
                    return m_exceptionStackTrace;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the message.
            /// </summary>
            /// <value>A value representing the message.</value>
            [Browsable(true)]
            [Description("Message")]
            [Category("Exception")]
            public string ExceptionMessage
            {
                get
                {
                    return m_exceptionMessage;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the inner exception.
            /// </summary>
            /// <value>A value representing the inner exception.</value>
            [Description("Inner Exception")]
            [Category("Exception")]
            public string InnerException
            {
                get
                {
                    return m_exceptionInnerException;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing  the method name of the stack frame.
            /// </summary>
            /// <value>A value representing  the method name of the stack frame.</value>
            [Description("Method Name")]
            [Category("StackFrame")]
            public string MethodName
            {
                get
                {
                    return m_stackFrameMethodName;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the filename of the stack frame.
            /// </summary>
            /// <value>A value representing the filename of the stack frame.</value>
            [Description("File Name")]
            [Category("StackFrame")]
            public string FileName
            {
                get
                {
                    return m_stackFrameFileName;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the line number of the stack frame.
            /// </summary>
            /// <value>A value representing the line number of the stack frame.</value>
            [Description("Line Number")]
            [Category("StackFrame")]
            public string LineNumber
            {
                get
                {
                    return m_stackFrameLineNumber;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            /// <summary>
            /// Gets or sets a value representing the column number of the stack frame.
            /// </summary>
            /// <value>A value representing the column number of the stack frame.</value>
            [Description("Column Number")]
            [Category("StackFrame")]
            public string ColumnNumber
            {
                get
                {
                    return m_stackFrameColumnNumber;
                }
                // ReSharper disable ValueParameterNotUsed
                set
                    // ReSharper restore ValueParameterNotUsed
                {
                }
            }

            #region Serialization-related methods

            /// <summary>
            /// Indicates whether the TimeStamp property should be persisted.
            /// </summary>
            /// <returns></returns>
            public bool ShouldSerializeTimeStamp()
            {
                // PropertyGrid draws a value in bold when its ShouldSerialize method returns true.
                // Returning false here and in each method below keeps every detail value in normal
                // weight.
                return false;
            }

            /// <summary>
            /// Indicates whether the Level property should be persisted.
            /// </summary>
            public bool ShouldSerializeLevel()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the Message property should be persisted.
            /// </summary>
            public bool ShouldSerializeMessage()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the Caller property should be persisted.
            /// </summary>
            public bool ShouldSerializeCaller()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the Category property should be persisted.
            /// </summary>
            public bool ShouldSerializeCategory()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the Subcategory property should be persisted.
            /// </summary>
            public bool ShouldSerializeSubcategory()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the TargetSite property should be persisted.
            /// </summary>
            public bool ShouldSerializeTargetSite()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the Source property should be persisted.
            /// </summary>
            public bool ShouldSerializeSource()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the StackTrace property should be persisted.
            /// </summary>
            public bool ShouldSerializeStackTrace()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the ExceptionMessage property should be persisted.
            /// </summary>
            public bool ShouldSerializeExceptionMessage()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the InnerException property should be persisted.
            /// </summary>
            public bool ShouldSerializeInnerException()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the MethodName property should be persisted.
            /// </summary>
            public bool ShouldSerializeMethodName()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the FileName property should be persisted.
            /// </summary>
            public bool ShouldSerializeFileName()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the LineNumber property should be persisted.
            /// </summary>
            public bool ShouldSerializeLineNumber()
            {
                return false;
            }

            /// <summary>
            /// Indicates whether the ColumnNumber property should be persisted.
            /// </summary>
            public bool ShouldSerializeColumnNumber()
            {
                return false;
            }

            #endregion Serialization-related methods

            /// <summary>
            /// Creates a string representation of the log entry.
            /// </summary>
            public override string ToString()
            {
                // Produces one tab-separated line of the fifteen properties, ending in a newline,
                // and CopyToClipboard concatenates these lines. Null fields format as empty, so an
                // entry without an exception still yields fifteen columns.
                return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\n", TimeStamp, Level, Message, Caller, Category, Subcategory, TargetSite, Source, StackTrace, ExceptionMessage, InnerException, MethodName, FileName, LineNumber, ColumnNumber);
            }
        }

        /// <summary>
        /// Connects the ResultsManager to the control. Start registers it as one of the manager's
        /// adapters, and it turns each WriteTrace call into a WriteLog event that InitializeControl
        /// subscribes to.
        /// </summary>
        [ClassDesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal class TmLogAdapter : ResultsAdapter
        {
            #region WriteLog Event Handling

            /// <summary>
            /// Optional. Provides details when Log is called on the WriteLog event.
            /// </summary>
            /// <param name="sender">Object raising the event.</param>
            /// <param name="args"><see cref="WriteLogEventArgs"/> provides log related data.</param>
            public delegate void WriteLogEventHandler(Object sender, WriteLogEventArgs args);
            /// <summary>
            /// Optional. Provides details when Log is called on the WriteLog event.
            /// </summary>
            public event WriteLogEventHandler WriteLog;
            #endregion

            #region Protected Virtual OnLog Event

            /// <summary>
            ///  Called when the WriteLog event is triggered.
            /// </summary>
            /// <param name="e">A reference to a WriteLogEventArgs object..</param>
            protected virtual void OnWriteLog(WriteLogEventArgs e)
            {
                // The null check covers an adapter with no subscribers, such as after Dispose
                // removes the control's handler. The event runs on whatever thread called
                // WriteTrace.
                if (WriteLog != null)
                    WriteLog(this, e);
            }

            #endregion

            /// <summary>
            /// Raises the WriteLog event with the data of the trace message.
            /// </summary>
            public override void WriteTrace(DateTime timeStamp, string category, string subcategory, TmTraceLevel level, string message, Exception exception, string callerLocator, StackFrame stackFrame, bool newLine)
            {
                // Every argument except newLine is copied into the event data. The exception and
                // stack frame objects are passed as references, not turned into text.
                WriteLogEventArgs args = new WriteLogEventArgs(timeStamp, category, subcategory, level, message, exception, callerLocator, stackFrame);
                OnWriteLog(args);
            }
        } // TmLogAdapter class

        /// <summary>
        /// Defines data provided by the WriteLogEventHandler event.
        /// </summary>
        public class WriteLogEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="WriteLogEventArgs"/> class.
            /// </summary>
            /// <param name="timeStamp"></param>
            /// <param name="category"></param>
            /// <param name="subcategory"></param>
            /// <param name="level"></param>
            /// <param name="message"></param>
            /// <param name="exception"></param>
            /// <param name="callerLocator"></param>
            /// <param name="stackFrame"></param>
            public WriteLogEventArgs(DateTime timeStamp, string category, string subcategory, TmTraceLevel level, string message, Exception exception, string callerLocator, StackFrame stackFrame)
            {
                // The fields are readonly, so a handler receives data that cannot be changed after
                // construction.
                TimeStamp = timeStamp;
                Category = category;
                Subcategory = subcategory;
                Level = level;
                Message = message;
                Exception = exception;
                CallerLocator = callerLocator;
                StackFrame = stackFrame;
            }

            /// <summary>
            /// The calling method.
            /// </summary>                        
            public readonly string CallerLocator;
            /// <summary>
            /// A category string.
            /// </summary>            
            public readonly string Category;
            /// <summary>
            /// An exception reference.  
            /// </summary>
            public readonly Exception Exception;
            /// <summary>
            /// The trace level.
            /// </summary>
            public readonly TmTraceLevel Level;
            /// <summary>
            /// The message that is logged.
            /// </summary>
            public readonly string Message;
            /// <summary>
            /// A stack frame reference.
            /// </summary>            
            public readonly StackFrame StackFrame;
            /// <summary>
            /// A subcategory string.
            /// </summary>
            public readonly string Subcategory;
            /// <summary>
            /// The time stamp for this message (with milliseconds resolution).
            /// </summary>            
            public readonly DateTime TimeStamp;
        } // WriteLogEventArgs class

        #endregion Nested Class

        /// <summary>
        /// Holds all toolbar buttons. ToolbarOn toggles its visibility, and
        /// tbLogControl_ButtonClick dispatches clicks by comparing the clicked button's reference.
        /// </summary>
        ToolBar tbLogControl;

        #region Controls

        ToolBarButton tbOpenLog;

        ToolBarButton tbSaveLog;

        /// <summary>
        /// The drop-down of the Save button, offering Save and Save As; both go through FileSave.
        /// </summary>
        ContextMenu saveContextMenu;

        MenuItem menuItemSave;

        MenuItem menuItemSaveAs;

        /// <summary>
        /// InitializeComponent makes this button invisible, yet SetToolbarState still toggles its
        /// Enabled state.
        /// </summary>
        ToolBarButton tbPrintLog;

        ToolBarButton tbSeparator1;

        ToolBarButton tbStartLog;

        ToolBarButton tbStopLog;

        ToolBarButton tbSeparator2;
        ToolBarButton tbCopy;

        ToolBarButton tbClearLog;

        ToolBarButton tbOptions;

        ImageList imageList;

        Splitter splitTop;

        StatusBar statusBar;

        /// <summary>
        /// The single status panel. Start, StartLogging and StopLogging write their state text to
        /// statusBar.Panels[0], which is this panel.
        /// </summary>
        StatusBarPanel Message;

        Splitter splitBottom;

        PropertyGrid propertyGrid;

        Splitter splitMiddle;

        GroupBox groupGridDetails;

        GroupBox groupGrid;

        /// <summary>
        /// A prompt drawn over the list area. SetToolbarState and Open hide it, so it disappears
        /// once logging starts or a file is opened.
        /// </summary>
        Label lblStartMessage;

        /// <summary>
        /// Item order must match the row order of the LogEntry table, because GetSelectedItems
        /// looks rows up by item index.
        /// </summary>
        ListView lvLogList;

        /// <summary>
        /// The list's right-click menu. lvLogList_MouseDown refreshes the enabled state of its
        /// items on each mouse press over the list.
        /// </summary>
        ContextMenu contextMenu;

        MenuItem menuStart;

        MenuItem menuStop;

        MenuItem menuItem2;

        MenuItem menuCopy;

        MenuItem menuClear;
        #endregion

        #region Instance Variables

        /// <summary>
        /// Open sets this flag. The next StartLogging then clears the loaded data, so captured
        /// entries are not added to a file's contents.
        /// </summary>
        bool m_dataLoadedFromFile;

        /// <summary>
        /// The three-table store built by CreateDataSet. Clear and Open replace it with a fresh
        /// instance rather than emptying it in place.
        /// </summary>
        DataSet m_dataSet;

        /// <summary>
        /// Gates capture. Both the WriteLog handler and AddLogEntry check it, so entries that
        /// arrive while stopped are dropped.
        /// </summary>
        bool m_isLogging;

        /// <summary>
        /// Created once in InitializeControl and registered with the ResultsManager by Start.
        /// </summary>
        TmLogAdapter m_logAdapter;

        /// <summary>
        /// Either passed to Initialize or looked up from TmDefaultServiceProvider in Start. Its
        /// Site is also used when the options dialog opens.
        /// </summary>
        ResultsManager m_resultsManager;

        /// <summary>
        /// Makes Start perform its registration and initial Clear only once per control.
        /// </summary>
        bool m_started;
        #endregion Instance Variables

        #region Constructors

        /// <summary>
        /// Instantiates an instance of a TmLogControl.
        /// </summary>
        public TmLogControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Runs after InitializeComponent because it configures the controls that call creates.
            InitializeControl();
        }

        #endregion Constructors

        #region Designable Properties

        /// <summary>
        /// Only toggles toolbar visibility. InitializeControl reads it during construction, before
        /// any caller can set it, so at that point it is always true and the start prompt is shown.
        /// </summary>
        private bool m_toolBarOn = true;

        /// <summary>
        /// Gets or sets whether to show the Toolbar.
        /// </summary>
        /// <value>
        /// True to show the toolbar, false otherwise.
        /// </value>
        [DefaultValue(true)]
        public bool ToolbarOn
        {
            get
            {
                return m_toolBarOn;
            }
            set
            {
                m_toolBarOn = value;
                tbLogControl.Visible = m_toolBarOn;
            }

        }

        /// <summary>
        /// Gets or sets whether the control is logging.
        /// </summary>
        /// <value>
        /// True if the control is logging, false otherwise.
        /// </value>
        public bool IsLogging
        {
            get
            {
                return m_isLogging;
            }

            set
            {
                // Setting the property runs the same start and stop paths as the toolbar,
                // including the status text and the toolbar refresh. Setting true also performs
                // the one-time Start registration.
                if (value)
                    StartLogging();
                else
                    StopLogging();
            }
        }

        #endregion Designable Properties

        #region Public Instance Methods

        /// <summary>
        /// Connects this control to a ResultsManager instance.
        /// </summary>
        /// <param name="resultsManager">A ResultsManager instance.</param>
        public void Initialize(ResultsManager resultsManager)
        {
            // A null argument is allowed, because Start then falls back to the default service
            // provider. If Start already ran through StartLogging, the manager is stored but the
            // adapter is not registered with it.
            m_resultsManager = resultsManager;
            Start();
        }

        /// <summary>
        /// Opens a file.
        /// </summary>
        /// <param name="fileName">The log file to open.</param>
        public void Open(string fileName)
        {
            // A request to open a file while logging is ignored and raises no error.
            if (!m_isLogging)
            {

                try
                {
                    if (File.Exists(fileName))
                    {
                        DataSet fileData = null;
                        // CreateDataSet supplies the schema, so ReadXml fills the existing
                        // LogEntry, Exception and StackFrame tables. The current data is replaced
                        // only after the read succeeds.
                        fileData = CreateDataSet();

                        fileData.ReadXml(fileName, XmlReadMode.Auto);
                        m_dataSet = fileData;

                        // Rebuilds the list from the loaded rows in row order, which keeps item
                        // indexes aligned with the LogEntry table.
                        RefreshListView();

                        lblStartMessage.Visible = false;

                        // Remembering the path lets a plain Save write back to this file without
                        // prompting.
                        m_fileName = fileName;

                        m_dataLoadedFromFile = true;
                    }
                    else
                    {
                        // This is thrown inside the try, so a missing file also surfaces as a
                        // LoggingSerializationException with this exception as the inner one.
                        throw new FileNotFoundException(Properties.Resources.FileNotFound, fileName);
                    }
                }

                catch (Exception exc)
                {
                    // Any read or parse failure is rethrown with its original message and with the
                    // original exception as the inner exception.
                    throw new LoggingSerializationException(exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// Saves the data set to an xml file.
        /// </summary>
        /// <param name="fileName">The name of the file to save to.</param>        
        public void Save(string fileName)
        {
            try
            {
                // For a bare name such as log.xml, GetDirectoryName returns an empty string, so no
                // directory is created and the file is written relative to the current directory.
                // When a folder in the path is missing, the whole path is created first.
                string directoryName = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                // IgnoreSchema writes only the data. Open does not need a schema in the file,
                // because it reads into a schema built by CreateDataSet.
                m_dataSet.WriteXml(fileName, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception exc)
            {
                // Unlike Open, this wrapper carries a fixed resource message, and the actual cause
                // is in the inner exception.
                throw new LoggingSerializationException(Resources.SerializationException, exc);
            }
        }

        /// <summary>
        /// Empties all data in the viewer and dataset.
        /// </summary>        
        public void Clear()
        {
            // Start calls Clear, so Clear must leave a usable DataSet. It resets the old one and
            // puts a new empty one with the full schema in its place, which restarts LogEntryID
            // numbering at 0.
            lvLogList.Items.Clear();
            m_dataSet.Reset();
            m_dataSet = null;
            m_dataSet = CreateDataSet();
            // An empty name makes the next FileSave prompt for a path, because File.Exists returns
            // false for it.
            m_fileName = string.Empty;

            propertyGrid.SelectedObject = null;

            // SetToolbarState also hides the start prompt, so clearing hides it as well.
            SetToolbarState();
        }

        #endregion Public Instance Methods

        #region Protected Methods

        /// <summary>
        /// Indicates whether the detail view window should be shown.
        /// </summary>
        protected virtual bool UseDetailWindow
        {
            // TmLogControl_Layout reads this on every layout pass. A derived control that returns
            // false hides the details group, the middle and bottom splitters, and the status bar.
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of DetailViewItem objects corresponding to the selected items in the view window.
        /// </summary>
        /// <returns>A collection of DetailViewItem objects corresponding to the selected items in the view window.</returns>
        protected DetailViewItem[] GetSelectedItems()
        {
            // Get all the necessary information from the currently selected event (or multiple events).
            var detailViewItems = new DetailViewItem[lvLogList.SelectedItems.Count];

            // Selected items are visited in the order of the selection collection, and each one
            // fills the next array slot.
            int itemIndex = 0;

            foreach (ListViewItem item in lvLogList.SelectedItems)
            {
                DataRow stackFrameRow = null;
                // Relies on each list item's index equalling its LogEntry row index, which holds
                // because AddLogEntry and RefreshListView append both in the same order.
                DataRow dataRow = m_dataSet.Tables["LogEntry"].Rows[item.Index];
                // Find uses the child tables' primary keys on LogEntryID. A null result means the
                // entry had no exception or no stack frame, and the matching detail fields stay
                // null.
                DataRow exceptionRow = m_dataSet.Tables["Exception"].Rows.Find(dataRow["LogEntryID"]);
                stackFrameRow = m_dataSet.Tables["StackFrame"].Rows.Find(dataRow["LogEntryID"]);

                // Columns that were never set hold DBNull, whose ToString is empty. A missing
                // TargetSite or InnerException therefore shows as an empty string rather than
                // null.
                detailViewItems[itemIndex] = new DetailViewItem(dataRow["TimeStamp"].ToString(),
                                                                dataRow["Level"].ToString(), dataRow["Message"].ToString(),
                                                                dataRow["Caller"].ToString(), dataRow["Category"].ToString(),
                                                                dataRow["Subcategory"].ToString(),
                                                                exceptionRow != null ? exceptionRow["TargetSite"].ToString() : null,
                                                                exceptionRow != null ? exceptionRow["Source"].ToString() : null,
                                                                exceptionRow != null ? exceptionRow["StackTrace"].ToString() : null,
                                                                exceptionRow != null ? exceptionRow["Message"].ToString() : null,
                                                                exceptionRow != null ? exceptionRow["InnerException"].ToString() : null,
                                                                stackFrameRow != null ? stackFrameRow["MethodName"].ToString() : null,
                                                                stackFrameRow != null ? stackFrameRow["FileName"].ToString() : null,
                                                                stackFrameRow != null ? stackFrameRow["LineNumber"].ToString() : null,
                                                                stackFrameRow != null ? stackFrameRow["ColumnNumber"].ToString() : null);
                ++itemIndex;
            }

            // An empty selection yields an empty array, which clears the property grid and makes
            // CopyToClipboard copy nothing.
            return detailViewItems;
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // The handler is detached whatever the value of disposing, so the adapter stops
            // calling into this control once disposal starts.
            m_logAdapter.WriteLog -= m_logAdapter_WriteLog;
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Virtual so a derived control can change what a selection shows. The base version shows
        /// all selected entries together in the grid and enables Copy only when something is
        /// selected.
        /// </summary>
        protected virtual void SelectedIndexChanged()
        {
            // Show the detail view items.
            propertyGrid.SelectedObjects = GetSelectedItems();
            tbCopy.Enabled = lvLogList.SelectedItems.Count > 0;
        }

        #endregion Event Handling

        #region Windows Forms Designer code

        /// <summary>
        /// Owns the image list, so disposing the container in Dispose releases it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Builds the child controls and wires their events. The imageList serves as both the
        /// toolbar's icon source and the list's StateImageList, so its index 7 doubles as the
        /// exception marker for list items.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ResourceManager resources = new ResourceManager(typeof(TmLogControl));
            tbLogControl = new ToolBar();
            tbOpenLog = new ToolBarButton();
            tbSaveLog = new ToolBarButton();
            saveContextMenu = new ContextMenu();
            menuItemSave = new MenuItem();
            menuItemSaveAs = new MenuItem();
            tbPrintLog = new ToolBarButton();
            tbSeparator1 = new ToolBarButton();
            tbStartLog = new ToolBarButton();
            tbStopLog = new ToolBarButton();
            tbSeparator2 = new ToolBarButton();
            tbCopy = new ToolBarButton();
            tbClearLog = new ToolBarButton();
            tbOptions = new ToolBarButton();
            imageList = new ImageList(components);
            splitTop = new Splitter();
            statusBar = new StatusBar();
            Message = new StatusBarPanel();
            splitBottom = new Splitter();
            propertyGrid = new PropertyGrid();
            splitMiddle = new Splitter();
            groupGridDetails = new GroupBox();
            groupGrid = new GroupBox();
            lblStartMessage = new Label();
            lvLogList = new ListView();
            contextMenu = new ContextMenu();
            menuStart = new MenuItem();
            menuStop = new MenuItem();
            menuItem2 = new MenuItem();
            menuCopy = new MenuItem();
            menuClear = new MenuItem();
            ((ISupportInitialize)(Message)).BeginInit();
            groupGridDetails.SuspendLayout();
            groupGrid.SuspendLayout();
            SuspendLayout();
            // 
            // tbLogControl
            // 
            tbLogControl.Appearance = ToolBarAppearance.Flat;
            tbLogControl.AutoSize = false;
            tbLogControl.Buttons.AddRange(new ToolBarButton[] {
            tbOpenLog,
            tbSaveLog,
            tbPrintLog,
            tbSeparator1,
            tbStartLog,
            tbStopLog,
            tbSeparator2,
            tbCopy,
            tbClearLog,
            tbOptions});
            tbLogControl.ButtonSize = new Size(16, 16);
            tbLogControl.DropDownArrows = true;
            tbLogControl.ImageList = imageList;
            tbLogControl.Location = new Point(0, 0);
            tbLogControl.Name = "tbLogControl";
            tbLogControl.ShowToolTips = true;
            tbLogControl.Size = new Size(656, 26);
            tbLogControl.TabIndex = 2;
            tbLogControl.ButtonClick += tbLogControl_ButtonClick;
            // 
            // tbOpenLog
            // 
            tbOpenLog.ImageIndex = 0;
            tbOpenLog.Tag = "Open";
            tbOpenLog.ToolTipText = "Open Log File";
            // 
            // tbSaveLog
            // 
            tbSaveLog.DropDownMenu = saveContextMenu;
            tbSaveLog.ImageIndex = 1;
            tbSaveLog.Style = ToolBarButtonStyle.DropDownButton;
            tbSaveLog.Tag = "Save";
            tbSaveLog.ToolTipText = "Save displayed data";
            // 
            // saveContextMenu
            // 
            saveContextMenu.MenuItems.AddRange(new MenuItem[] {
            menuItemSave,
            menuItemSaveAs});
            // 
            // menuItemSave
            // 
            menuItemSave.Index = 0;
            menuItemSave.Text = "Save";
            menuItemSave.Click += menuFileSave_Click;
            // 
            // menuItemSaveAs
            // 
            menuItemSaveAs.Index = 1;
            menuItemSaveAs.Text = "Save As";
            menuItemSaveAs.Click += menuFileSaveAs_Click;
            // 
            // tbPrintLog
            // 
            tbPrintLog.ImageIndex = 2;
            tbPrintLog.Tag = "Print";
            tbPrintLog.ToolTipText = "Print displayed data";
            tbPrintLog.Visible = false;
            // 
            // tbSeparator1
            // 
            tbSeparator1.Style = ToolBarButtonStyle.Separator;
            // 
            // tbStartLog
            // 
            tbStartLog.ImageIndex = 3;
            tbStartLog.Tag = "Start";
            tbStartLog.ToolTipText = "Start Logging";
            // 
            // tbStopLog
            // 
            tbStopLog.ImageIndex = 4;
            tbStopLog.Tag = "Stop";
            tbStopLog.ToolTipText = "Stop Logging";
            // 
            // tbSeparator2
            // 
            tbSeparator2.Style = ToolBarButtonStyle.Separator;
            // 
            // tbCopy
            // 
            tbCopy.ImageIndex = 8;
            tbCopy.Tag = "Copy";
            tbCopy.ToolTipText = "Copy Selected Items to Clipboard";
            // 
            // tbClearLog
            // 
            tbClearLog.ImageIndex = 5;
            tbClearLog.Tag = "Clear";
            tbClearLog.ToolTipText = "Clear Log";
            // 
            // tbOptions
            // 
            tbOptions.ImageIndex = 6;
            tbOptions.Tag = "Options";
            tbOptions.ToolTipText = "Options...";
            // 
            // imageList
            // 
            imageList.ImageSize = new Size(16, 16);
            imageList.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = Color.Lime;
            // 
            // splitTop
            // 
            splitTop.BorderStyle = BorderStyle.Fixed3D;
            splitTop.Dock = DockStyle.Top;
            splitTop.Location = new Point(0, 26);
            splitTop.Name = "splitTop";
            splitTop.Size = new Size(656, 3);
            splitTop.TabIndex = 3;
            splitTop.TabStop = false;
            // 
            // statusBar
            // 
            statusBar.Location = new Point(0, 426);
            statusBar.Name = "statusBar";
            statusBar.Panels.AddRange(new StatusBarPanel[] {
            Message});
            statusBar.ShowPanels = true;
            statusBar.Size = new Size(656, 22);
            statusBar.TabIndex = 4;
            // 
            // Message
            // 
            Message.AutoSize = StatusBarPanelAutoSize.Spring;
            Message.Width = 640;
            // 
            // splitBottom
            // 
            splitBottom.Dock = DockStyle.Bottom;
            splitBottom.Location = new Point(0, 423);
            splitBottom.Name = "splitBottom";
            splitBottom.Size = new Size(656, 3);
            splitBottom.TabIndex = 6;
            splitBottom.TabStop = false;
            // 
            // propertyGrid
            // 
            propertyGrid.CausesValidation = false;
            propertyGrid.CommandsVisibleIfAvailable = true;
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.HelpVisible = false;
            propertyGrid.ImeMode = ImeMode.NoControl;
            propertyGrid.LargeButtons = false;
            propertyGrid.LineColor = SystemColors.ScrollBar;
            propertyGrid.Location = new Point(3, 16);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new Size(650, 125);
            propertyGrid.TabIndex = 9;
            propertyGrid.Text = "Event Details";
            propertyGrid.ToolbarVisible = false;
            propertyGrid.ViewBackColor = SystemColors.Window;
            propertyGrid.ViewForeColor = SystemColors.WindowText;
            // 
            // splitMiddle
            // 
            splitMiddle.Dock = DockStyle.Bottom;
            splitMiddle.Location = new Point(0, 276);
            splitMiddle.Name = "splitMiddle";
            splitMiddle.Size = new Size(656, 3);
            splitMiddle.TabIndex = 10;
            splitMiddle.TabStop = false;
            // 
            // groupGridDetails
            // 
            groupGridDetails.Controls.Add(propertyGrid);
            groupGridDetails.Dock = DockStyle.Bottom;
            groupGridDetails.Location = new Point(0, 279);
            groupGridDetails.Name = "groupGridDetails";
            groupGridDetails.Size = new Size(656, 144);
            groupGridDetails.TabIndex = 11;
            groupGridDetails.TabStop = false;
            groupGridDetails.Text = "Event Details";
            // 
            // groupGrid
            // 
            groupGrid.Controls.Add(lblStartMessage);
            groupGrid.Controls.Add(lvLogList);
            groupGrid.Dock = DockStyle.Fill;
            groupGrid.Location = new Point(0, 29);
            groupGrid.Name = "groupGrid";
            groupGrid.Size = new Size(656, 250);
            groupGrid.TabIndex = 12;
            groupGrid.TabStop = false;
            // 
            // lblStartMessage
            // 
            lblStartMessage.BackColor = SystemColors.Window;
            lblStartMessage.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblStartMessage.ForeColor = Color.SteelBlue;
            lblStartMessage.ImageAlign = ContentAlignment.MiddleLeft;
            lblStartMessage.Location = new Point(32, 48);
            lblStartMessage.Name = "lblStartMessage";
            lblStartMessage.Size = new Size(472, 23);
            lblStartMessage.TabIndex = 7;
            lblStartMessage.Text = "Press start button on the toolbar to monitor application";
            lblStartMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lvLogList
            // 
            lvLogList.AllowColumnReorder = true;
            lvLogList.ContextMenu = contextMenu;
            lvLogList.Dock = DockStyle.Fill;
            lvLogList.FullRowSelect = true;
            lvLogList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvLogList.HideSelection = false;
            lvLogList.LabelWrap = false;
            lvLogList.Location = new Point(3, 16);
            lvLogList.Name = "lvLogList";
            lvLogList.Size = new Size(650, 231);
            lvLogList.StateImageList = this.imageList;
            lvLogList.TabIndex = 6;
            lvLogList.TabStop = false;
            lvLogList.View = View.Details;
            lvLogList.MouseDown += lvLogList_MouseDown;
            lvLogList.SelectedIndexChanged += lvLogList_SelectedIndexChanged;
            // 
            // contextMenu
            // 
            contextMenu.MenuItems.AddRange(new MenuItem[] {
            menuStart,
            menuStop,
            menuItem2,
            menuCopy,
            menuClear});
            // 
            // menuStart
            // 
            menuStart.Index = 0;
            menuStart.Text = "Start";
            menuStart.Click += menuStart_Click;
            // 
            // menuStop
            // 
            menuStop.Index = 1;
            menuStop.Text = "Stop";
            menuStop.Click += menuStop_Click;
            // 
            // menuItem2
            // 
            menuItem2.Index = 2;
            menuItem2.Text = "-";
            // 
            // menuCopy
            // 
            menuCopy.Index = 3;
            menuCopy.Text = "Copy";
            menuCopy.Click += menuCopy_Click;
            // 
            // menuClear
            // 
            menuClear.Index = 4;
            menuClear.Text = "Clear";
            menuClear.Click += menuClear_Click;
            // 
            // TmLogControl
            // 
            this.Controls.Add(splitMiddle);
            this.Controls.Add(groupGrid);
            this.Controls.Add(groupGridDetails);
            this.Controls.Add(splitBottom);
            this.Controls.Add(statusBar);
            this.Controls.Add(splitTop);
            this.Controls.Add(tbLogControl);
            this.Name = "TmLogControl";
            this.Size = new System.Drawing.Size(656, 448);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.TmLogControl_Layout);
            ((ISupportInitialize)(this.Message)).EndInit();
            groupGridDetails.ResumeLayout(false);
            groupGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void InitializeControl()
        {
            // The DataSet must exist before the first Clear or SetToolbarState, because both
            // dereference it.
            m_dataSet = CreateDataSet();

            CreateListViewHeaders();

            // Giving the prompt the list's background colour makes it blend into the empty list
            // area.
            lblStartMessage.BackColor = lvLogList.BackColor;
            // Sets the toolbar for a control that is not logging and holds no data: only Open and
            // Start are usable.
            tbOpenLog.Enabled = true;
            tbSaveLog.Enabled = false;
            tbPrintLog.Enabled = false;
            tbStartLog.Enabled = true;
            tbStopLog.Enabled = false;
            tbCopy.Enabled = false;

            // The adapter exists and is subscribed from construction, but it receives nothing
            // until Start registers it with a ResultsManager.
            m_logAdapter = new TmLogAdapter();
            m_logAdapter.WriteLog += m_logAdapter_WriteLog;

            if (ToolbarOn)
            {
                lblStartMessage.Text = "Press start button on the toolbar to monitor the application";
                lblStartMessage.Visible = true;
            }
        }

        private void Start()
        {
            // m_started makes repeated calls return at once; both Initialize and every
            // StartLogging call come through here.
            if (m_started)
                return;
            m_started = true;

            // Falls back to the ResultsManager service from the default provider when Initialize
            // supplied none.
            if (m_resultsManager == null)
                m_resultsManager = TmDefaultServiceProvider.GetService(typeof(ResultsManager)) as ResultsManager;
            // Without a manager, the control still works on loaded files but never receives
            // traces, and the status bar says so.
            if (m_resultsManager == null)
                statusBar.Panels[0].Text = "Default Service Provider Unavailable";
            else
                m_resultsManager.Adapters.Add(m_logAdapter, "TmLogControlAdapter");

            // Starts from an empty data set and list, discarding anything shown before
            // registration.
            Clear();
        }

        /// <summary>        
        /// Logs an entry in the viewer and the dataset.
        /// </summary>
        /// <param name="sender">The adapter raising the event.</param>
        /// <param name="args">The data of the entry to log.</param>
        private void m_logAdapter_WriteLog(object sender, WriteLogEventArgs args)
        {
            // Checked here and again in AddLogEntry, because a queued call can run after logging
            // has stopped.
            if (m_isLogging)
            {
                try
                {
                    AddLogEntryDelegate addLogEntryDelegate = AddLogEntry;

                    // Once the window handle exists, BeginInvoke queues AddLogEntry on the UI
                    // thread without waiting, so traces written from worker threads never touch
                    // the controls directly. Before the handle exists, the entry is added on the
                    // calling thread.
                    if (Created)
                        BeginInvoke(addLogEntryDelegate,
                                   new object[] { args.TimeStamp, args.Category, args.Subcategory, args.Level, args.Message, args.Exception, args.CallerLocator, args.StackFrame });
                    else
                    {
                        AddLogEntry(args.TimeStamp, args.Category, args.Subcategory, args.Level, args.Message, args.Exception, args.CallerLocator, args.StackFrame);
                    }
                }

                catch (Exception exc)
                {
                    // Failures while queuing or adding an entry are shown to the user instead of
                    // propagating back into the code that wrote the trace.
                    MessageBox.Show(this, exc.Message);
                }
            }
        }

        /// <summary>
        /// Delegate provides to support dispatching calls to AddLogEntry methods.
        /// </summary>
        public delegate void AddLogEntryDelegate(DateTime timeStamp, string category, string subcategory, TmTraceLevel level, string message, Exception exception, string callerLocator, StackFrame stackFrame);

        /// <summary>
        /// Runs on the UI thread when the WriteLog handler queues it. It appends one list item and
        /// then one LogEntry row, plus at most one Exception row and one StackFrame row keyed by
        /// the new LogEntryID.
        /// </summary>
        private void AddLogEntry(DateTime timeStamp, string category, string subcategory, TmTraceLevel level, string message, Exception exception, string callerLocator, StackFrame stackFrame)
        {
            bool isException = exception != null;

            if (m_isLogging)
            {
                // The short date in the current culture is followed by a zero-padded time; for 9 h
                // 5 min 7 s and 42 ms the time part is 09:05:07.042. The row stores this same
                // string, so a reloaded file shows identical text.
                string timeStampString = timeStamp.ToShortDateString() + " " + timeStamp.Hour.ToString("00") + ":" + timeStamp.Minute.ToString("00") + ":" + timeStamp.Second.ToString("00") + "." + timeStamp.Millisecond.ToString("000");
                var listViewItem = new ListViewItem();

                if (isException)
                {
                    // State image 7 of the shared image list marks entries that carry an
                    // exception, and RefreshListView applies the same index on reload.
                    listViewItem.StateImageIndex = 7;
                }

                // The text and the five subitems follow the column order set in
                // CreateListViewHeaders.
                listViewItem.Text = timeStampString;
                listViewItem.SubItems.Add(level.ToString());
                listViewItem.SubItems.Add(message);
                listViewItem.SubItems.Add(callerLocator);
                listViewItem.SubItems.Add(category);
                listViewItem.SubItems.Add(subcategory);
                lvLogList.Items.Add(listViewItem);
                // Scrolls so the newest entry stays in view.
                listViewItem.EnsureVisible();

                // NewRow already assigns the next auto-increment LogEntryID, counting 0, 1, 2 and
                // so on in a fresh DataSet, and the child rows below copy that key from this row.
                DataRow messageRow = m_dataSet.Tables["LogEntry"].NewRow();
                // ReSharper disable UnusedVariable
                int id = (int)messageRow["LogEntryID"];
                // ReSharper restore UnusedVariable
                messageRow["TimeStamp"] = timeStampString;
                messageRow["Level"] = level;
                messageRow["Message"] = message;
                messageRow["Caller"] = callerLocator;
                messageRow["Category"] = category;
                messageRow["Subcategory"] = subcategory;

                // The parent row is added before any child row, because the foreign-key
                // constraints of the two relations reject a child whose LogEntryID has no parent.
                m_dataSet.Tables["LogEntry"].Rows.Add(messageRow);

                if (exception != null)
                {
                    DataRow exceptionRow = m_dataSet.Tables["Exception"].NewRow();

                    // Copying the parent's key links this row through ExceptionRelation, and the
                    // unique key allows only one exception row per entry.
                    exceptionRow["LogEntryID"] = messageRow["LogEntryID"];
                    // TargetSite can be null, for example for an exception that was never thrown;
                    // the column then stays DBNull.
                    if (exception.TargetSite != null)
                    {
                        exceptionRow["TargetSite"] = exception.TargetSite.ToString();
                    }

                    exceptionRow["Source"] = exception.Source;
                    exceptionRow["StackTrace"] = exception.StackTrace;
                    exceptionRow["Message"] = exception.Message;

                    // Only the inner exception's message is kept, not its type or its stack trace.
                    if (exception.InnerException != null)
                    {
                        exceptionRow["InnerException"] = exception.InnerException.Message;
                    }
                    m_dataSet.Tables["Exception"].Rows.Add(exceptionRow);
                }

                if (stackFrame != null)
                {
                    DataRow stackFrameRow = m_dataSet.Tables["StackFrame"].NewRow();

                    stackFrameRow["LogEntryID"] = messageRow["LogEntryID"];
                    // GetFileName returns null, and the line and column numbers are 0, when no
                    // debugging information is available, so those details may be empty or 0.
                    stackFrameRow["MethodName"] = stackFrame.GetMethod().Name;
                    stackFrameRow["FileName"] = stackFrame.GetFileName();
                    stackFrameRow["LineNumber"] = stackFrame.GetFileLineNumber().ToString();
                    stackFrameRow["ColumnNumber"] = stackFrame.GetFileColumnNumber().ToString();
                    m_dataSet.Tables["StackFrame"].Rows.Add(stackFrameRow);
                }
            }
        }

        /// <summary>
        /// Reloads the view.
        /// </summary>
        private void RefreshListView()
        {
            // With no rows, the list is left as it is.
            if (m_dataSet.Tables["LogEntry"].Rows.Count > 0)
            {
                // Clearing first and appending in row order keeps each item's index equal to its
                // LogEntry row index. BeginUpdate and EndUpdate suppress repainting while the
                // items are added.
                lvLogList.Items.Clear();
                lvLogList.BeginUpdate();

                foreach (DataRow dataRow in m_dataSet.Tables["LogEntry"].Rows)
                {
                    var listViewItem = new ListViewItem();
                    // An entry is flagged as an exception when it has an Exception child row,
                    // found through the primary key.
                    DataRow exceptionRow = m_dataSet.Tables["Exception"].Rows.Find(dataRow["LogEntryID"]);

                    if (exceptionRow != null)
                    {
                        listViewItem.StateImageIndex = 7;
                    }

                    listViewItem.Text = dataRow["TimeStamp"].ToString();
                    listViewItem.SubItems.Add(dataRow["Level"].ToString());
                    listViewItem.SubItems.Add(dataRow["Message"].ToString());
                    listViewItem.SubItems.Add(dataRow["Caller"].ToString());
                    listViewItem.SubItems.Add(dataRow["Category"].ToString());
                    listViewItem.SubItems.Add(dataRow["Subcategory"].ToString());

                    lvLogList.Items.Add(listViewItem);
                }

                lvLogList.EndUpdate();
            }
        }

        #region Private Methods

        private void CreateListViewHeaders()
        {
            // The six columns match, in order, the item text and five subitems that AddLogEntry
            // and RefreshListView add.
            lvLogList.Columns.Clear();
            var timeStampColumn = new ColumnHeader {Text = "Time Stamp", Width = 150};
            var levelColumn = new ColumnHeader {Text = "Level", Width = 60};
            var messageColumn = new ColumnHeader {Text = "Message", Width = 125};
            var callerColumn = new ColumnHeader {Text = "Caller", Width = 125};
            var categoryColumn = new ColumnHeader {Text = "Category", Width = 125};
            var subcategoryColumn = new ColumnHeader {Text = "Subcategory", Width = 50};
            lvLogList.Columns.AddRange(new ColumnHeader[] { timeStampColumn, levelColumn, messageColumn, callerColumn, categoryColumn, subcategoryColumn });
        }

        /// <summary>
        /// Builds the empty schema used throughout the control: a LogEntry parent and two optional
        /// children, each linked one-to-one by LogEntryID. On any error it shows the message and
        /// returns null.
        /// </summary>
        private DataSet CreateDataSet()
        {
            try
            {
                DataSet dataSet = new DataSet("LogSession");
                DataTable logTable = new DataTable("LogEntry");

                // The auto-increment primary key lets AddLogEntry obtain a key from NewRow alone.
                // Hidden mapping keeps the key out of the ordinary XML elements and attributes.
                logTable.Columns.Add("LogEntryID", typeof(int));
                logTable.Columns["LogEntryID"].AutoIncrement = true;
                logTable.Columns["LogEntryID"].ReadOnly = false;
                logTable.Columns["LogEntryID"].Unique = true;
                logTable.Columns["LogEntryID"].ColumnMapping = MappingType.Hidden;
                logTable.PrimaryKey = new DataColumn[] { logTable.Columns["LogEntryID"] };

                logTable.Columns.Add("TimeStamp", typeof(string));
                logTable.Columns.Add("Level", typeof(string));
                logTable.Columns.Add("Message", typeof(string));
                logTable.Columns.Add("Caller", typeof(string));
                logTable.Columns.Add("Category", typeof(string));
                logTable.Columns.Add("Subcategory", typeof(string));

                DataTable stackFrameTable = new DataTable("StackFrame");

                // A unique primary key on the child table allows at most one stack frame per entry
                // and lets Rows.Find look it up directly.
                stackFrameTable.Columns.Add("LogEntryID", typeof(int));
                stackFrameTable.Columns["LogEntryID"].ReadOnly = false;
                stackFrameTable.Columns["LogEntryID"].Unique = true;
                stackFrameTable.PrimaryKey = new DataColumn[] { stackFrameTable.Columns["LogEntryID"] };

                stackFrameTable.Columns["LogEntryID"].ColumnMapping = MappingType.Hidden;
                stackFrameTable.Columns.Add("MethodName", typeof(string));
                stackFrameTable.Columns.Add("FileName", typeof(string));
                stackFrameTable.Columns.Add("LineNumber", typeof(string));
                stackFrameTable.Columns.Add("ColumnNumber", typeof(string));

                // Uses the same one-to-one key layout as StackFrame and holds the exception texts
                // as strings.
                DataTable exceptionTable = new DataTable("Exception");
                exceptionTable.Columns.Add("LogEntryID", typeof(int));
                exceptionTable.Columns["LogEntryID"].ReadOnly = false;
                exceptionTable.Columns["LogEntryID"].Unique = true;
                exceptionTable.PrimaryKey = new DataColumn[] { exceptionTable.Columns["LogEntryID"] };

                exceptionTable.Columns["LogEntryID"].ColumnMapping = MappingType.Hidden;
                exceptionTable.Columns.Add("TargetSite", typeof(string));
                exceptionTable.Columns.Add("Source", typeof(string));
                exceptionTable.Columns.Add("StackTrace", typeof(string));
                exceptionTable.Columns.Add("Message", typeof(string));
                exceptionTable.Columns.Add("InnerException", typeof(string));

                // LogEntry is added first, so Tables[0] in SetToolbarState refers to it.
                dataSet.Tables.AddRange(new[] { logTable, stackFrameTable, exceptionTable });

                // Each relation adds a foreign-key constraint from the child's LogEntryID to the
                // parent's. Nested makes WriteXml place each child element inside its LogEntry
                // element.
                dataSet.Relations.Add("StackFrameRelation", dataSet.Tables["LogEntry"].Columns["LogEntryID"], dataSet.Tables["StackFrame"].Columns["LogEntryID"]);
                dataSet.Relations["StackFrameRelation"].Nested = true;
                dataSet.Relations.Add("ExceptionRelation", dataSet.Tables["LogEntry"].Columns["LogEntryID"], dataSet.Tables["Exception"].Columns["LogEntryID"]);
                dataSet.Relations["ExceptionRelation"].Nested = true;

                return dataSet;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                return null;
            }
        }

        private void SetToolbarState()
        {
            bool showFileState = false;
            // Save and Print become available only while stopped and when at least one entry
            // exists.
            showFileState = !m_isLogging && m_dataSet.Tables[0].Rows.Count > 0;

            tbOpenLog.Enabled = !m_isLogging;
            tbSaveLog.Enabled = showFileState;
            tbPrintLog.Enabled = showFileState;
            tbCopy.Enabled = lvLogList.SelectedItems.Count > 0;
            tbStopLog.Enabled = m_isLogging;
            tbStartLog.Enabled = !m_isLogging;
            // Every toolbar refresh hides the start prompt, including the one after Clear.
            lblStartMessage.Visible = false;
        }

        private void lvLogList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedIndexChanged();
        }

        private void TmLogControl_Layout(object sender, LayoutEventArgs e)
        {
            groupGridDetails.Visible = UseDetailWindow;
            splitMiddle.Visible = UseDetailWindow;
            splitBottom.Visible = UseDetailWindow;
            statusBar.Visible = UseDetailWindow;
        }

        private void lvLogList_MouseDown(object sender, MouseEventArgs e)
        {
            // Copy is offered in the context menu only while logging is stopped, even though the
            // toolbar Copy button depends only on the selection.
            menuCopy.Enabled = !m_isLogging;
            menuStart.Enabled = !m_isLogging;
            menuStop.Enabled = m_isLogging;
        }

        private void menuClear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void menuStart_Click(object sender, EventArgs e)
        {
            StartLogging();
        }

        private void menuStop_Click(object sender, EventArgs e)
        {
            StopLogging();
        }

        private void menuCopy_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        private void menuFileSaveAs_Click(object sender, EventArgs e)
        {
            FileSave(true);
        }

        private void menuFileSave_Click(object sender, EventArgs e)
        {
            FileSave(false);
        }

        private string m_fileName = string.Empty;

        /// <summary>
        /// With promptForFile false, a remembered file that still exists is overwritten directly.
        /// Otherwise, or when the remembered path no longer exists, a Save As dialog asks for a
        /// path, and cancelling it saves nothing.
        /// </summary>
        private void FileSave(bool promptForFile)
        {
            string fileName = m_fileName;

            if (!File.Exists(m_fileName) || promptForFile)
            {
                var fileDialog = new SaveFileDialog
                    {
                        CheckPathExists = true,
                        Filter = "Xml Files (*.xml)|*.xml|All Files (*.*)|*.*",
                        DefaultExt = "xml",
                        Title = "Save As"
                    };

                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return;

                fileName = fileDialog.FileName;
            }

            // m_fileName changes only after Save succeeds, because a failing Save throws before
            // the assignment.
            Save(fileName);
            m_fileName = fileName;
        }

        /// <summary>
        /// Identifies the clicked button by reference and runs its action; the Tag strings set in
        /// InitializeComponent play no part here. After any action that completes, the toolbar
        /// state is refreshed, and errors are shown in a message box instead of propagating.
        /// </summary>
        private void tbLogControl_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                // Open Log File
                if (ReferenceEquals(e.Button, tbOpenLog))
                {
                    var fileDialog = new OpenFileDialog
                        {
                            CheckPathExists = true,
                            CheckFileExists = true,
                            Filter = "Xml Files (*.xml)|*.xml|All Files (*.*)|*.*",
                            DefaultExt = ".xml",
                            Title = "Open",
                            Multiselect = false
                        };

                    // A cancelled Open returns before SetToolbarState, leaving the toolbar
                    // unchanged.
                    if (fileDialog.ShowDialog() != DialogResult.OK)
                        return;
                    // Open itself ignores the request while logging, and SetToolbarState also
                    // disables this button in that state.
                    Open(fileDialog.FileName);
                }

                // Save Log File
                else if (ReferenceEquals(e.Button, tbSaveLog))
                {
                    // Clicking the button itself acts like the Save menu item, prompting only when
                    // no existing file is remembered.
                    FileSave(false);
                }

                    // Copy to Clipboard
                else if (ReferenceEquals(e.Button, tbCopy))
                {
                    CopyToClipboard();
                }

                    // Printing is not supported
                else if (ReferenceEquals(e.Button, tbPrintLog))
                {
                }

                // Enable/Start Monitoring
                else if (ReferenceEquals(e.Button, tbStartLog))
                {
                    StartLogging();
                }
                    // Disable/Stop Monitoring
                else if (ReferenceEquals(e.Button, tbStopLog))
                {
                    StopLogging();
                }
                // Clear the on-screen log
                else if (ReferenceEquals(e.Button, tbClearLog))
                {
                    Clear();
                }
                // Display Options Dialog
                else if (ReferenceEquals(e.Button, tbOptions))
                {
                    TmDesignerSupportService service = null;

                    // The designer support service is looked up only when the manager is sited;
                    // otherwise the options dialog receives null.
                    if (m_resultsManager.Site != null)
                    {
                        service = m_resultsManager.Site.GetService(typeof (TmDesignerSupportService)) as TmDesignerSupportService;
                    }
                    var dlg = new LoggingOptions(service);

                    // The dialog is modal and owned by this control, and the toolbar refresh below
                    // runs only after it closes.
                    dlg.ShowDialog(this);
                }
                SetToolbarState();
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, exc.Message);
            }
        }

        private void StartLogging()
        {
            // Start runs first, so the first start registers the adapter and clears the view. A
            // file loaded with Open is then discarded, so new traces are not mixed into it.
            Start();
            if (m_dataLoadedFromFile)
            {
                Clear();
                m_dataLoadedFromFile = false;
            }

            lvLogList.Enabled = true;
            lblStartMessage.Visible = false;
            // The flag is set after the list and prompt are prepared, so the WriteLog handler
            // starts adding entries only once this setup is done.
            m_isLogging = true;
            statusBar.Panels[0].Text = "Logging in Progress";

            SetToolbarState();
        }

        private void StopLogging()
        {
            // Stopping keeps every captured entry; the m_isLogging checks drop later traces until
            // logging restarts.
            m_isLogging = false;
            statusBar.Panels[0].Text = "Logging Stopped";

            SetToolbarState();
        }

        /// <summary>
        /// Copies the event details of one or more event messages to the Clipboard.
        /// </summary>
        private void CopyToClipboard()
        {
            // Entries are copied in the order of the selection collection, each as one
            // tab-separated line from DetailViewItem.ToString.
            DetailViewItem[] detailViewItems = GetSelectedItems();
            string formattedString = string.Empty;

            for (int i = 0; i < detailViewItems.Length; ++i)
            {
                formattedString += detailViewItems[i].ToString();
            }

            // With nothing selected, the string stays empty and the clipboard is left unchanged.
            if (formattedString.Length > 0)
            {
                Clipboard.SetDataObject(formattedString);
            }
        }

        #endregion Private Methods
    }
}
