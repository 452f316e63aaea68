namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Reports the progress of a run to the progress bar adapters: a category is divided into weighted
	/// sub-categories, each of which is started, stepped and completed; a sub-category can itself be begun as
	/// a category.
	/// </summary>
	public interface IProgressBarInfo
	{
		/// <summary>
		/// Begins the definition of a category; the sub-categories added up to <see cref="EndCategory"/> belong to it.
		/// </summary>
		/// <param name="categoryName">The category; the name of a sub-category to divide that one further.</param>
		void BeginCategory(string categoryName);

		/// <summary>
		/// Adds a sub-category to the category being defined.
		/// </summary>
		/// <param name="subCategoryName">The sub-category.</param>
		/// <param name="percentage">Its weight within the category.</param>
		void AddCategory(string subCategoryName, int percentage);

		/// <summary>
		/// Ends the definition of the category; the weights of its sub-categories are scaled to fill it.
		/// </summary>
		void EndCategory();

		/// <summary>
		/// Starts a sub-category.
		/// </summary>
		void Start(string subCategoryName);

		/// <summary>
		/// Divides the rest of a started sub-category into steps.
		/// </summary>
		/// <param name="subCategoryName">The sub-category.</param>
		/// <param name="numberOfSteps">The number of steps.</param>
		/// <param name="status">A status text, or an empty string.</param>
		void SetIncrements(string subCategoryName, int numberOfSteps, string status);

		/// <summary>
		/// Advances a sub-category by one step.
		/// </summary>
		/// <param name="subCategoryName">The sub-category.</param>
		/// <param name="status">A status text, or an empty string.</param>
		void Step(string subCategoryName, string status);

		/// <summary>
		/// Completes a sub-category.
		/// </summary>
		void Complete(string subCategoryName);

		/// <summary>
		/// Reports a status text.
		/// </summary>
		void SetStatus(string status);

		/// <summary>
		/// Undoes progress.
		/// </summary>
		/// <param name="name">The sub-category: <see cref="ProgressClear.Single"/> clears the progress of its category
		/// (and of its own sub-categories), <see cref="ProgressClear.Last"/> undoes its last step; not used for
		/// <see cref="ProgressClear.All"/>.</param>
		/// <param name="clear">What to undo.</param>
		void Clear(string name, ProgressClear clear);
	}
}
