using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// A VISA I/O session with an instrument, the driver of the "VisaIO" technology: commands are written and
	/// responses read as text (see <see cref="DirectIO"/>).
	/// </summary>
	public class VisaIO : DirectIO
	{
		/// <summary>
		/// Opens a session with the instrument.
		/// </summary>
		/// <param name="resourceName">The VISA resource name of the instrument.</param>
		/// <param name="lockedAtOpen">Whether the session locks the instrument when it opens.</param>
		/// <param name="openTimeout">The time allowed to open the session, in milliseconds.</param>
		public VisaIO(string resourceName, bool lockedAtOpen, int openTimeout)
			: base(resourceName, lockedAtOpen, openTimeout)
		{
		}
	}
}
