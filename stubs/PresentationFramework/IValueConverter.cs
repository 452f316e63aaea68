// Stands in, at run time under Mono only, for WPF's System.Windows.Data.IValueConverter (PresentationFramework.dll),
// which Mono does not have: the two WPF value converters implement it, and without it Assembly.GetTypes() on this
// project's assembly (the component adapter searches it) fails. Never compiled against; it has no members.
namespace System.Windows.Data
{
	public interface IValueConverter
	{
	}
}
