using System.Globalization;
using Agilent.TMDeveloper.ComponentModel.Services;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Jedi I/O connected to an instrument through a <see cref="VisaIO"/> session; when a recorder is given, every
	/// command and response is recorded.
	/// </summary>
	public class ConnectedIO : JediIO
	{
		private VisaIO m_IO;
		private string m_AcquisitionName;
		private IJediRecorder m_Recorder;

		/// <summary>
		/// Connects the I/O to an instrument session.
		/// </summary>
		/// <param name="io">The session with the instrument.</param>
		/// <param name="acquisitionName">The name of the driver session, under which the I/O is recorded.</param>
		/// <param name="recorder">The recorder of the I/O; null records nothing.</param>
		public void Initialize(VisaIO io, string acquisitionName, IJediRecorder recorder)
		{
			m_IO = io;
			m_AcquisitionName = acquisitionName;
			m_Recorder = recorder;
		}

		/// <summary>
		/// Writes a command, reads the response and records both.
		/// </summary>
		public override T Query<T>(string cmd, object[] args, int timeout)
		{
			m_IO.Timeout = timeout;
			m_IO.Write(string.Format(CultureInfo.InvariantCulture, cmd, args));
			T result = ConvertFromInvariantString<T>(m_IO.Read());
			if (m_Recorder != null)
			{
				m_Recorder.RecordQuery(m_AcquisitionName, cmd, args, timeout, result);
			}
			return result;
		}

		/// <summary>
		/// Writes a command and records it.
		/// </summary>
		public override void Write(string cmd, object[] args, int timeout)
		{
			m_IO.Timeout = timeout;
			m_IO.Write(string.Format(CultureInfo.InvariantCulture, cmd, args));
			if (m_Recorder != null)
			{
				m_Recorder.RecordWrite(m_AcquisitionName, cmd, args, timeout);
			}
		}

		/// <summary>
		/// Reads a response and records it.
		/// </summary>
		public override T Read<T>(int timeout)
		{
			m_IO.Timeout = timeout;
			T result = ConvertFromInvariantString<T>(m_IO.Read());
			if (m_Recorder != null)
			{
				m_Recorder.RecordRead(m_AcquisitionName, result);
			}
			return result;
		}
	}
}
