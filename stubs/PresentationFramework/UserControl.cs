// Stands in, at run time under Mono only, for WPF's System.Windows.Controls.UserControl (PresentationFramework.dll),
// which Mono does not have: TestStatusManager's pause-on-fail check tests the dialog against this type, so that
// method fails on its first call without it. Never compiled against; it has no behaviour.
namespace System.Windows.Controls
{
	public class UserControl : FrameworkElement
	{
	}
}
