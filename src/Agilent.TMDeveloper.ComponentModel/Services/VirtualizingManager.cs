/*
 * Simulates instrument IO, records real IO, and can answer simulated queries from that recording.
 * VirtualIO objects made by CreateVirtualIO forward every query, write and read to this manager,
 * which logs a Command in CommandList on the SynchronizationContext thread. A query then blocks
 * until SetResult supplies a reply, either from a matched recorded command or from another caller.
 * As an IJediRecorder, the manager also appends real commands and their results to RecordingList.
 * A shared pointer tracks the position in the recording, and switching Recording or Virtualizing
 * on turns the other off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using Agilent.TMFramework.ComponentModel.Services.Utility;
namespace Agilent.TMDeveloper.ComponentModel.Services
{
    public class VirtualizingManager : TmServiceComponent, IJediRecorder, INotifyPropertyChanged
    {
        #region VirtualIO

        /// <summary>
        /// JediIO with no instrument behind it: every call is routed to the owning manager, so
        /// Initialize must run before use because the manager field starts null.
        /// </summary>
        class VirtualIO : JediIO
        {
            string m_acquisitionName;
            VirtualizingManager m_virtualizer;

            internal void Initialize(VirtualizingManager virtualizer, string acquisitionName)
            {
                m_virtualizer = virtualizer;
                m_acquisitionName = acquisitionName;
            }

            public override T Query<T>(string cmd, object[] args, int timeout)
            {
                string result = m_virtualizer.ExecuteQueryCommand(m_acquisitionName, cmd, args, timeout);
                return ConvertFromInvariantString<T>(result);
            }

            public override void Write(string cmd, object[] args, int timeout)
            {
                m_virtualizer.ExecuteWriteCommand(m_acquisitionName, cmd, args, timeout);
            }

            public override T Read<T>(int timeout)
            {
                // A read is sent as a query named ReadCommand with no arguments, so it is logged
                // and matched like any other query.
                string result = m_virtualizer.ExecuteQueryCommand(m_acquisitionName, ReadCommand, new object[] { }, timeout);
                return ConvertFromInvariantString<T>(result);
            }
        }
        #endregion

        #region Private Constants

        /// <summary>
        /// Name used for reads both when simulating and when recording, so a recorded read can
        /// match a later simulated read by name.
        /// </summary>
        internal static string ReadCommand = "Read";

        #endregion

        #region Private Fields

        /// <summary>
        /// Commands issued through virtual IO, in call order; Clear empties it.
        /// </summary>
        readonly CommandList m_commandList = new CommandList();
        /// <summary>
        /// Commands captured from real IO through IJediRecorder; Clear leaves this list untouched.
        /// </summary>
        readonly CommandList m_commandRecording = new CommandList();
        readonly FirstMatchComparer m_comparer = new FirstMatchComparer();
        /// <summary>
        /// Index into the recording of the next entry expected to match; every simulated query and
        /// write moves it, matched or not.
        /// </summary>
        int m_commandPointer = 0;
        bool m_recording = false;
        /// <summary>
        /// Reply handed from SetResult to the thread blocked in ExecuteQueryCommand; the auto-reset
        /// event releases one waiter per Set.
        /// </summary>
        string m_result = null;
        readonly AutoResetEvent m_waitForResult = new AutoResetEvent(false);
        bool m_useRecordingData = false;
        bool m_virtualizing = false;

        #endregion

        #region Constructor
        public VirtualizingManager()
            : base()
        {
            Initialize();
        }

        public VirtualizingManager(IServiceContainer container)
            : base(container)
        {
            Initialize();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Must be set before any virtual IO call or recording, because every command is marshalled
        /// through Send on this context, which blocks the caller until the delegate has run.
        /// </summary>
        public SynchronizationContext SynchronizationContext
        {
            get;
            set;
        }

        /// <summary>
        /// Turning Recording on also switches Virtualizing off and raises change events for both;
        /// turning it off leaves Virtualizing as it is.
        /// </summary>
        public bool Recording
        {
            get
            {
                return m_recording;
            }
            set
            {
                m_recording = value;
                NotifyPropertyChanged("Recording");
                if (m_recording)
                {
                    m_virtualizing = false;
                    NotifyPropertyChanged("Virtualizing");
                }
            }
        }

        /// <summary>
        /// Mirrors Recording: turning Virtualizing on clears Recording and raises both change
        /// events.
        /// </summary>
        public bool Virtualizing
        {
            get
            {
                return m_virtualizing;
            }
            set
            {
                m_virtualizing = value;
                NotifyPropertyChanged("Virtualizing");
                if (m_virtualizing)
                {
                    m_recording = false;
                    NotifyPropertyChanged("Recording");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not recording data should be matched against simulated IO
        /// </summary>
        public bool UseRecordingData
        {
            get
            {
                return m_useRecordingData;
            }
            set
            {
                m_useRecordingData = value;
                NotifyPropertyChanged("UseRecordingData");
            }
        }

        public CommandList CommandList
        {
            get
            {
                return m_commandList;
            }
        }

        public CommandList RecordingList
        {
            get
            {
                return m_commandRecording;
            }
        }
        #endregion

        #region IJediRecorder Members

        void IJediRecorder.RecordQuery(string acquisitionName, string cmd, object[] args, int timeout, object result)
        {
            RecordCommand(acquisitionName, cmd, args, timeout, result);
        }

        void IJediRecorder.RecordWrite(string acquisitionName, string cmd, object[] args, int timeout)
        {
            RecordCommand(acquisitionName, cmd, args, timeout, null);
        }

        void IJediRecorder.RecordRead(string acquisitionName, object resultValue)
        {
            RecordCommand(acquisitionName, ReadCommand, new object[] { }, 0, resultValue);
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

		#region Private Methods
		private void Initialize()
		{
			if (base.ServiceContainer != null)
			{
				base.ServiceContainer.AddService(typeof(VirtualizingManager), this);
				base.ServiceContainer.AddService(typeof(IJediRecorder), this);
			}
		}
		#endregion

		#region Public Methods

		public JediIO CreateVirtualIO(string acquisitionName)
		{
			VirtualIO io = new VirtualIO();
			io.Initialize(this, acquisitionName);
			return io;
		}

        /// <summary>
        /// Restarts matching from the beginning of the recording and discards the simulated log,
        /// but keeps the recording itself.
        /// </summary>
        public void Clear()
        {
            m_commandList.Clear();
            m_commandPointer = 0;
        }

        /// <summary>
        /// Stores the reply and releases the waiting query; on an unmatched query nothing else
        /// calls this, so the query stays blocked until some caller does.
        /// </summary>
        public void SetResult(string result)
        {
            m_result = result;
            m_waitForResult.Set();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// With UseRecordingData on, tries the recorded entry at the pointer first, then the first
        /// later match. Example: pointer 2, recording entries 0 to 4, entry 2 differs and entry 3
        /// matches: the reply is entry 3's value and the pointer becomes 4.
        /// </summary>
        internal string ExecuteQueryCommand(string acquisitionName, string command, object[] args, int timeout)
        {
            SynchronizationContext.Send(new SendOrPostCallback(delegate
            {
                Command cmd = new Command(acquisitionName, command, args, timeout, true);
                // If simulating and recording, try to match command to previously recorded commands
                if (UseRecordingData && m_commandRecording.Count > m_commandPointer)
                {
                    Command recordedCommand = m_commandRecording[m_commandPointer];
                    if (m_comparer.Match(cmd, recordedCommand))
                    {
                        cmd.ReturnValue = recordedCommand.ReturnValue;
                        cmd.NeedsReturnValue = false;
                        m_commandList.Add(cmd);
                        SetResult(recordedCommand.ReturnValue);
                        m_commandPointer++;
                        return;
                    }
                    try // locate a match in all recorded commands that follow current pointer
                    {
                        // First() throws InvalidOperationException when no later entry matches;
                        // the catch below turns that into a fall-through to the unmatched path.
                        recordedCommand = (from c in m_commandRecording.Skip(m_commandPointer + 1)
                                           where m_comparer.Match(cmd, c)
                                           select c).First();
                        cmd.ReturnValue = recordedCommand.ReturnValue;
                        cmd.NeedsReturnValue = false;
                        m_commandList.Add(cmd);
                        SetResult(recordedCommand.ReturnValue);
                        m_commandPointer = m_commandRecording.IndexOf(recordedCommand) + 1;
                        return;
                    }
                    catch (System.InvalidOperationException) { } //locate no match, get out
                }
                // If not matching within recording or failed match continue...
                m_commandList.Add(new Command(acquisitionName, command, args, timeout, true));
                // On the unmatched path a new Command needing a reply is logged, and the pointer
                // moves on by one, so the next command is compared with the following entry; no
                // reply is set here.
                m_commandPointer++;
            }), null);
            // Waits after Send has returned, so the context thread is not held while the reply is
            // pending; a null reply is returned as an empty string.
            m_waitForResult.WaitOne();
            if (m_result == null)
            {
                return string.Empty;
            }
            return m_result;
        }

        /// <summary>
        /// A write needs no reply, so the caller returns once it is logged; the pointer still
        /// advances by one, as if the write had used up the next recorded entry.
        /// </summary>
        internal void ExecuteWriteCommand(string acquisitionName, string command, object[] args, int timeout)
        {
            SynchronizationContext.Send(new SendOrPostCallback(delegate
            {
                Command cmd = new Command(acquisitionName, command, args, timeout, false);
                m_commandList.Add(cmd);
                m_commandPointer++;
            }), null);
        }

        /// <summary>
        /// A non-null result is stored as the invariant string from its TypeConverter, e.g. the
        /// double 1.5 becomes "1.5", the form later handed back to simulated queries; recorded
        /// writes keep a null ReturnValue.
        /// </summary>
        internal void RecordCommand(string acquisitionName, string command, object[] args, int timeout, object resultValue)
        {
            SynchronizationContext.Send(new SendOrPostCallback(delegate
            {
                Command cmd = new Command(acquisitionName, command, args, timeout, false);
                if (resultValue != null)
                {
                    cmd.ReturnValue = TypeDescriptor.GetConverter(resultValue).ConvertToInvariantString(resultValue);
                }
                m_commandRecording.Add(cmd);
            }), null);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Raises the event on the calling thread, so the flag setters notify on whichever thread
        /// sets them.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }

    public class CommandList : List<Command>
    {
        public CommandList()
            : base()
        {
        }
    }

    public class Command
    {

        public Command()
        {
        }

        /// <summary>
        /// Stores the values as given; AlreadyMatched keeps its default of false.
        /// </summary>
        public Command(string acquistionName, string command, object[] args, int timeout, bool needsReturnValue)
        {
            AcquisitionName = acquistionName;
            CommandName = command;
            Arguments = args;
            Timeout = timeout;
            NeedsReturnValue = needsReturnValue;
        }

        public string AcquisitionName
        {
            get;
            set;
        }

        public string CommandName
        {
            get;
            set;
        }

        public object[] Arguments
        {
            get;
            set;
        }

        public int Timeout
        {
            get;
            set;
        }

        public string ReturnValue
        {
            get;
            set;
        }

        public bool NeedsReturnValue
        {
            get;
            set;
        }

        public bool AlreadyMatched
        {
            get;
            set;
        }

        /// <summary>
        /// Treats CommandName as a composite format string filled from Arguments, e.g. "VOLT {0}"
        /// with Arguments {5} gives "VOLT 5".
        /// </summary>
        public string FormattedCommand
        {
            get
            {
                return string.Format(CommandName, Arguments);
            }
        }
    }

    /// <summary>
    /// Decides whether a simulated command corresponds to a recorded one; VirtualizingManager uses
    /// FirstMatchComparer.
    /// </summary>
    public abstract class CommandComparer
    {

        public abstract bool Match(Command newCommand, Command recordedCommand);
    }

    public class FirstMatchComparer : CommandComparer
    {

        /// <summary>
        /// Compares only acquisition name and command name, ignoring arguments and timeout, so two
        /// reads on the same acquisition always match.
        /// </summary>
        public override bool Match(Command newCommand, Command recordedCommand)
        {
            return (newCommand.AcquisitionName == recordedCommand.AcquisitionName) &&
                    (newCommand.CommandName == recordedCommand.CommandName);
        }
    }
}
