/*
 * Event data for the progress adapter: a bar's range, rounded value and category name; a
 * category's name with the name of the category that holds it; and a status text. Each value is
 * set in a constructor and is read-only outside it.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	public class ProgressBarChangeEventArgs : EventArgs
	{
		public ProgressBarChangeEventArgs(int min, int max, int currentValue, string categoryName)
		{
			Minimum = min;
			Maximum = max;
			CurrentValue = currentValue;
			CategoryName= categoryName;
		}

		public int Minimum { get; private set; }

		public int Maximum { get; private set; }

		public int CurrentValue { get; private set; }

        /// <summary>
        /// The name of the progressbar instance that should be changed.
        /// </summary>
        public string CategoryName { get; private set; }
	}

	/// <summary>
	/// The adapter fills the parent name from the entry's ParentCategory.
	/// </summary>
	public class ProgressBarCategoryEventArgs : EventArgs
	{
        public ProgressBarCategoryEventArgs(string categoryName, string parentCategory)
		{
            CategoryName = categoryName;
            ParentCategoryName = parentCategory;
		}

        public string CategoryName { get; private set; }

        public string ParentCategoryName { get; private set; }
	}

	public class StatusChangeEventArgs : EventArgs
	{
		public StatusChangeEventArgs (string status)
		{
			Status = status;
		}

		public string Status { get; private set; }
	}
}
