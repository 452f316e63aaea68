// Stands in for DataDynamics.SharpUI.Panels.UiListBarStyle of DataDynamics SharpUI, a third-party WinForms panel
// library that no package registry serves: the visual style of a UiListBar. The explorers only hand on the style
// their form resources hold (none here), so the stand-in carries no settings: the bar draws plain header buttons.
namespace DataDynamics.SharpUI.Panels
{
	/// <summary>
	/// The visual style of a <see cref="UiListBar"/>.
	/// </summary>
	public class UiListBarStyle
	{
	}
}
