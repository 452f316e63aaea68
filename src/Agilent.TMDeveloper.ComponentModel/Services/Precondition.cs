using System;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// Tests to determine if a method has satisfied at least a minimum precondition 
	/// to execute a detailed algorithm.
	/// </summary>
	internal class Precondition
	{
		/// <summary>
		/// Precondition where the arguements must be non-null and non-string.Empty
		/// </summary>
		/// <param name="args">
		/// The method's argument list
		/// </param>
		public static void PreconditionArgumentsNotNull(params object[][] args)
		{
			// args[0] holds argument names and args[1] their values, paired by index, so both
			// arrays must have the same length.
			int nameCnt = args[0].Length;
			int valCnt = args[1].Length;

			if (nameCnt != valCnt)
			{
				String msg = Resources.PreconditionUsage;
				throw new ApplicationException(msg);
			}
			for (int i = 0; i < valCnt; ++i)
			{
				if (args[1][i] == null)
				{
					String sMsg = string.Format(Resources.Culture, Resources.ArgumentUnexpectedlyNull, (string) args[0][i]);
					throw new ArgumentNullException(sMsg);
				}
				else if (args[1][i] is String && args[1][i].Equals(string.Empty))
				{
					// An empty string is rejected with the same exception type as null.
					String sMsg = string.Format(Resources.Culture, Resources.StringNullOrEmpty, (string) args[0][i]);
					throw new ArgumentNullException(sMsg);
				}
			}
		}
	}
}
