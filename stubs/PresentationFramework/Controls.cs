// Stands in, at run time under Mono only, for WPF's System.Windows.Controls.TextBox, CheckBox and Button
// (PresentationFramework.dll), which Mono does not have: they are the types of PauseOnFailUserControl's fields, and
// without them that class cannot load, so listing the library's types fails. Never compiled against; no behaviour.
namespace System.Windows.Controls
{
	public class TextBox : FrameworkElement
	{
	}

	public class CheckBox : FrameworkElement
	{
	}

	public class Button : FrameworkElement
	{
	}
}
