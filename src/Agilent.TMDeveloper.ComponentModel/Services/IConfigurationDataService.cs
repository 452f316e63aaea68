namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that holds configuration data (settings and policies) by key, e.g. "PauseOnFail.Action".
	/// </summary>
	public interface IConfigurationDataService
	{
		/// <summary>
		/// Gets the configured value of a key, as the requestor sees it.
		/// </summary>
		/// <param name="requestor">The object the value is for, or null.</param>
		/// <param name="key">The configuration key.</param>
		/// <param name="defaultValue">The value when the key is not configured; its type is the type of the value.</param>
		/// <returns>The configured value, or <paramref name="defaultValue"/>.</returns>
		object GetData(object requestor, string key, object defaultValue);
	}
}
