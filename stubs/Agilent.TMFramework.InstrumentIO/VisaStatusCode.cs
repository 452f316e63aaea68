// Stands in for Agilent.TMFramework.InstrumentIO.VisaStatusCode of the Agilent T&M Toolkit (VISA I/O), which no
// package serves: the VISA completion and error codes (ViStatus values) that a VisaException carries. Only the
// codes the simulated VISA layer of this folder raises are listed.
namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// VISA status codes (ViStatus).
	/// </summary>
	public enum VisaStatusCode
	{
		/// <summary>
		/// VI_ERROR_INV_OBJECT: the session is invalid (it has been closed).
		/// </summary>
		ErrorInvalidObject = unchecked((int)0xBFFF000E),

		/// <summary>
		/// VI_ERROR_RSRC_NFOUND: the resource is not present in the system.
		/// </summary>
		ErrorResourceNotFound = unchecked((int)0xBFFF0011),

		/// <summary>
		/// VI_ERROR_TMO: the timeout expired before the operation completed.
		/// </summary>
		ErrorTimeout = unchecked((int)0xBFFF0015)
	}
}
