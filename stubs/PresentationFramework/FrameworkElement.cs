// Stands in, at run time under Mono only, for WPF's System.Windows.FrameworkElement (PresentationFramework.dll),
// which Mono does not have: the UI service's WPF methods (IWindowUIService) name it in their signatures, so the
// UI service type cannot load without it. Never compiled against; it has no behaviour.
namespace System.Windows
{
	public class FrameworkElement
	{
	}
}
