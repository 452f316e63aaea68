using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// The I/O a Jedi driver or component uses to talk to its instrument: commands are composite format strings
	/// (<see cref="string.Format(string, object[])"/>) with their arguments, and responses are converted to the type asked for.
	/// </summary>
	public abstract class JediIO
	{
		/// <summary>
		/// Writes a command and reads the response.
		/// </summary>
		/// <typeparam name="T">The type of the response.</typeparam>
		/// <param name="cmd">The command, a composite format string.</param>
		/// <param name="args">The arguments of the command.</param>
		/// <param name="timeout">The timeout of the operation, in milliseconds.</param>
		/// <returns>The response.</returns>
		public abstract T Query<T>(string cmd, object[] args, int timeout);

		/// <summary>
		/// Writes a command.
		/// </summary>
		/// <param name="cmd">The command, a composite format string.</param>
		/// <param name="args">The arguments of the command.</param>
		/// <param name="timeout">The timeout of the operation, in milliseconds.</param>
		public abstract void Write(string cmd, object[] args, int timeout);

		/// <summary>
		/// Reads a response.
		/// </summary>
		/// <typeparam name="T">The type of the response.</typeparam>
		/// <param name="timeout">The timeout of the operation, in milliseconds.</param>
		/// <returns>The response.</returns>
		public abstract T Read<T>(int timeout);

		/// <summary>
		/// Converts a response from its culture-invariant text to the type asked for.
		/// </summary>
		protected static T ConvertFromInvariantString<T>(string value)
		{
			return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
		}
	}
}
