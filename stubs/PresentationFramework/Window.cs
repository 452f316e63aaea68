// Stands in, at run time under Mono only, for WPF's System.Windows.Window (PresentationFramework.dll), which
// Mono does not have: UIManager has a property of this type (ParentWpfWindow), so it cannot load without it.
// Never compiled against; it has no behaviour.
namespace System.Windows
{
	public class Window : FrameworkElement
	{
	}
}
