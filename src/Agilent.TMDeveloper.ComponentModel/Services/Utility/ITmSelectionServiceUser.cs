namespace Agilent.TMDeveloper.ComponentModel.Services.Utility
{
	/// <summary>
	/// Interface for controls to use to interact with a selection service to
	/// select a child control.
	/// </summary>
	public interface ITmSelectionServiceUser
	{
		/// <summary>
		/// Configure the control's selection service.
		/// </summary>
		/// <param name="selectionService">Selection service</param>
		/// <remarks>
		/// A control implementing <see cref="ITmSelectionServiceUser"/> will
		/// be configured with a service to use to initiate the selection of other objects.
		/// To select controls defined by the object providing the selection service, 
		/// the control would inform that service of the objects that can be selected and
		/// the objects that are currently selected.
		/// </remarks>
		void SetSelectionService(ITmSelectionService selectionService);
	}
}
