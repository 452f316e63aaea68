/*
 * Turns progress trace messages into nested, weighted progress bars and raises change, status,
 * start and completion events. WriteTrace reads a command from the subcategory and ';'-separated
 * fields from the message. A begin/add/end sequence builds a Category with weighted Progress
 * entries, and later commands start, step, complete or clear those entries. A Progress whose name
 * matches a category begun later becomes that category's parent, so progress in the child feeds
 * into the parent's entry. Each change moves up the chain: Progress.AddContribution clamps to its
 * own Percentage, and Category.AddCurrentValue clamps to 0..100, raises ProgressBarChanged and
 * forwards a scaled share to the parent Progress.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;

using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMDeveloper.ComponentModel;
using System.Collections.Generic;

namespace Agilent.TMDeveloper.ComponentModel.Services.Runtime
{
	public class ProgressBarAdapter : ResultsAdapter
	{
		#region Constructor

		public ProgressBarAdapter()
		{
			CategoriesCollection = new CategoriesCollectionClass(this);
		}

		#endregion

		#region protected Classes

		/// <summary>
		/// Registry of categories keyed by name. Every category, nested or not, is a top-level
		/// entry here, so a one-level search over all of them reaches any Progress.
		/// </summary>
		protected class CategoriesCollectionClass
		{
			#region private Fields

			/// <summary>
			/// Reported as the parent name of a category that has no parent Progress.
			/// </summary>
			public const string MainParentName = "PB_PARENT";

			private readonly Hashtable m_categoryCollection = new Hashtable();

			#endregion

			private readonly ProgressBarAdapter m_pB;

			#region Constructor

			public CategoriesCollectionClass(ProgressBarAdapter pB)
			{
				m_pB = pB;
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Replaces any category of this name. The Progress found under this name becomes the
			/// new category's parent, and the category is linked back into that Progress so that
			/// clearing and deep lookups can descend into it. GetProgress runs before the old entry
			/// is removed.
			/// </summary>
			public void AddCategory(string categoryName)
			{
				Progress myProgress = GetProgress(categoryName);

				if (m_categoryCollection.Contains(categoryName))
				{
					// Remove clears the old category, and its Cleared event removes it from the
					// table; without that, the Add below would throw on the duplicate key.
					Remove(categoryName);
					m_categoryCollection.Add(categoryName, new Category(categoryName, myProgress, m_pB));
				}
				else
				{
					m_categoryCollection.Add(categoryName, new Category(categoryName, myProgress, m_pB));
				}

				if (myProgress != null)
				{
					myProgress.SetRelatedCategory((m_categoryCollection[categoryName] as Category));
				}

				((m_categoryCollection[categoryName]) as Category).Cleared += CategoriesCollection_Cleared;
			}

			public void Remove(string categoryName)
			{
				if (m_categoryCollection.Contains(categoryName))
				{
					((m_categoryCollection[categoryName]) as Category).Clear();
				}
			}

			public void ClearValue()
			{
				foreach (DictionaryEntry entry in m_categoryCollection)
				{
					((entry.Value) as Category).ClearValue();
				}
			}

			/// <summary>
			/// Iterates over a copy because each Category.Clear raises Cleared, which removes the
			/// entry, and removing from a Hashtable while enumerating it throws
			/// InvalidOperationException.
			/// </summary>
			public void Clear()
			{
				foreach (DictionaryEntry entry in new Hashtable(m_categoryCollection))
				{
					((entry.Value)as Category).Clear();
				}
			}

			#endregion

			#region Private Methods

			void CategoriesCollection_Cleared(string categoryName)
			{
				m_categoryCollection.Remove(categoryName);
			}

			#endregion

			#region public Methods

			public Category GetCategory(string categoryName)
			{
				if (m_categoryCollection.Contains(categoryName))
				{
					return m_categoryCollection[categoryName] as Category;
				}

				return null;
			}

			/// <summary>
			/// Searches only the first level of each category; because nested categories are also
			/// entries here, this still reaches every Progress. With duplicate names, Hashtable
			/// enumeration order decides the match. Returns null when nothing matches.
			/// </summary>
			public Progress GetProgress(string subCategory)
			{
				foreach (DictionaryEntry entry in m_categoryCollection)
				{
					if ((entry.Value as Category).Contains(subCategory, false))
					{
						return (entry.Value as Category).GetSubCategory(subCategory, false);
					}
				}

				return null;
			}

			#endregion
		}
		
		/// <summary>
		/// One bar on a 0..100 scale. Its Progress entries each hold a share of it, and after Recal
		/// those shares sum to about 100.
		/// </summary>
		protected class Category
		{
			public const int Resolution_MaxValue = 100;

			#region Delegates

			public delegate void ClearEventHandler(string categoryName);

			#endregion

			/// <summary>
			/// Progress in the enclosing category that this category feeds; null for a top-level
			/// category.
			/// </summary>
			private readonly Progress m_parentProgress;
			private readonly ProgressBarAdapter pB;

			#region private Fields

			private readonly string m_name = string.Empty;
			private readonly Hashtable m_subCategories = new Hashtable();
			private int m_maxValue = Resolution_MaxValue;

			private double m_currentValue;

			private int m_minValue;

			#endregion

			#region Constructor

			public Category(string name, Progress parent, ProgressBarAdapter p)
			{
				m_name = name;
				m_parentProgress = parent;
				pB = p;
			}

			#endregion

			#region Public Properties

			public string Name
			{
				get { return m_name; }
			}

			public string ParentCategoryName
			{
				get
				{
					if (ParentProgress == null)
					{
						return CategoriesCollectionClass.MainParentName;
					}
					return ParentProgress.ParentCategory.Name;
				}
			}

			public Progress ParentProgress
			{
				get { return m_parentProgress; }
			}

			public double CurrentValue
			{
				get { return m_currentValue; }
				set
				{
					m_currentValue = value;
				}
			}

			public int MinValue
			{
				get { return m_minValue; }
			}

			public int MaxValue
			{
				get { return m_maxValue; }
			}

			#endregion

			#region public Methods

			/// <summary>
			/// An existing entry of the same name is dropped together with its contribution state.
			/// </summary>
			public void AddSubCategory(string subCategoryName, int percentage)
			{
				if (m_subCategories.Contains(subCategoryName))
				{
					m_subCategories.Remove(subCategoryName);
				}

				m_subCategories.Add(subCategoryName, new Progress(subCategoryName, this, percentage));
			}

			/// <summary>
			/// With deep set, checks this level first, then descends through each entry's related
			/// category.
			/// </summary>
			public Progress GetSubCategory(string subCategoryName, bool deep)
			{
				if (m_subCategories.Contains(subCategoryName))
				{
					return m_subCategories[subCategoryName] as Progress;
				}

				if (deep == false)
				{
					// not in the first level
					return null;
				}

				foreach (DictionaryEntry entry in m_subCategories)
				{
					if ((entry.Value as Progress).Contains(subCategoryName, deep))
					{
						return (entry.Value as Progress).GetSubCategory(subCategoryName, deep);
					}
				}

				return null;
			}

			public bool Contains(string subCategoryName, bool deep)
			{
				if (deep == false)
				{
					return m_subCategories.Contains(subCategoryName);
				}
				else
				{
					if (m_subCategories.Contains(subCategoryName))
					{
						return true;
					}

					foreach (DictionaryEntry entry in m_subCategories)
					{
						if ((entry.Value as Progress).Contains(subCategoryName, deep))
						{
							return true;
						}
					}
				}

				return false;
			}

			/// <summary>
			/// Example: a child category whose parent Progress was started with Percentage 40
			/// (ActivePercentagePerUpdate 36) adds 10, and 10*36/100 = 3.6 is passed to that
			/// Progress.
			/// </summary>
			public void AddCurrentValue(Progress pI, double value)
			{
				m_currentValue += value;

				if (m_currentValue < MinValue)
				{
					m_currentValue = MinValue;
				}

				if (m_currentValue > MaxValue)
				{
					m_currentValue = MaxValue;
				}

				// Nested categories raise ProgressBarChanged only when
				// SubCategorizedProgressEvents is set; top-level ones always raise it.
				if (ParentProgress == null || pB.SubCategorizedProgressEvents)
					pB.OnProgressBarChanged(this);

				if (ParentProgress != null)
				{
					ParentProgress.AddContribution(value * ParentProgress.ActivePercentagePerUpdate / 100);
				}
			}

			#endregion

			#region Public Functions

			public event ClearEventHandler Cleared;

			/// <summary>
			/// Clears nested categories first, then raises Cleared so the collection drops this
			/// entry. Every category created by AddCategory has a handler attached.
			/// </summary>
			public void Clear() 
			{
				foreach (DictionaryEntry entry in m_subCategories)
				{
					(entry.Value as Progress).Clear();
				}

				Cleared(m_name);
			}

			/// <summary>
			/// Each UndoContribution pushes a negative contribution, so the value drops here and in
			/// every parent up the chain.
			/// </summary>
			public void ClearValue()
			{
				foreach (DictionaryEntry entry in m_subCategories)
				{
					(entry.Value as Progress).UndoContribution();
				}
			}

			/// <summary>
			/// Rescales the shares so they sum to percentage, rounding each one with
			/// Convert.ToInt32. Example: shares 30 and 20 with percentage 100 become 60 and 40.
			/// </summary>
			public void Recal(int percentage) 
			{
				double currentPercentage = 0;
				foreach (DictionaryEntry entry in m_subCategories)
				{
					currentPercentage += (entry.Value as Progress).Percentage;
				}

				foreach (DictionaryEntry entry in m_subCategories)
				{
					(entry.Value as Progress).Percentage = Convert.ToInt32((entry.Value as Progress).Percentage * percentage / currentPercentage);
				}
			}

			#endregion
		}

		/// <summary>
		/// A weighted slot in a Category. Its Contribution runs from 0 to Percentage, and every
		/// change is forwarded to ParentCategory.
		/// </summary>
		protected class Progress
		{
			private readonly Category m_parentCategory;

			#region private Fields

			// what this Sub - Category is contributing to the upper Category
			private double m_activePercentagePerUpdate;

			private bool m_completed;
			/// <summary>
			/// Contribution at the moment SetIncrement was called; Step measures progress from this
			/// point.
			/// </summary>
			private double m_currentIncrementStart;
			private int m_currentNumberOfSteps;
			private readonly string m_name = string.Empty;
			private int m_numberOfSteps = 1;
			private int m_percentage = 25;

			// what this Sub - Category contributed until now
			private double m_myContribution;

			/// <summary>
			/// Category of the same name registered later. When it is set, this entry is a parent,
			/// and clearing and lookups descend into that category.
			/// </summary>
			private Category m_relatedCategory;

			#endregion

			#region Constructor

			public Progress(string name, Category parentCategory, int percentage)
			{
				m_name = name;
				m_parentCategory = parentCategory;
				m_percentage = percentage;
			}

			#endregion

			#region Public Properties

			public string Name
			{
				get { return m_name; }
			}

			public Category ParentCategory
			{
				get { return m_parentCategory; }
			}

			public int Percentage
			{
				get { return m_percentage; }
				set { m_percentage = value; }
			}

			public bool AutoTimer { get; set; }

			public int NumberOfSteps
			{
				get { return m_numberOfSteps; }
				set { m_numberOfSteps = value; }
			}

			public double ActivePercentagePerUpdate
			{
				get { return m_activePercentagePerUpdate; }
			}

			public bool IsParent
			{
				get
				{
					return m_relatedCategory != null;
				}
			}

			public bool Completed
			{
				get { return m_completed; }
			}

			public double Contribution
			{
				get { return m_myContribution; }
			}

			#endregion

			#region Public Functions

			public void SetRelatedCategory(Category relatedCategory)
			{
				m_relatedCategory = relatedCategory;
			}

			public void Clear()
			{
				if (m_relatedCategory != null)
				{
					m_relatedCategory.Clear();
				}
			}

			public bool Contains(string subCategoryName, bool deep)
			{
				if (m_relatedCategory != null)
				{
					return m_relatedCategory.Contains(subCategoryName, deep);
				}

				return false;
			}

			public Progress GetSubCategory(string subCategoryName, bool deep)
			{
				if (m_relatedCategory != null)
				{
					return m_relatedCategory.GetSubCategory(subCategoryName, deep);
				}

				return null;
			}

			/// <summary>
			/// Clamps the running contribution to 0..Percentage and forwards only the amount
			/// actually applied. Example: with Percentage 40, contribution 38 and value 5, the
			/// value becomes 2 and the contribution 40.
			/// </summary>
			public void AddContribution(double value)
			{
				if (m_myContribution + value >= Percentage)
				{
					value = Percentage - m_myContribution;
					m_myContribution = Percentage;
				}
				else if (m_myContribution + value <= 0)
				{
					value = 0 - m_myContribution;
					m_myContribution = 0;
				}
				else
				{
					m_myContribution += value;
				}

				ParentCategory.AddCurrentValue(this, value);
			}

			/// <summary>
			/// Restarting a completed entry removes its old contribution directly from the category
			/// value, with no event and no upward propagation. Then 90% of Percentage becomes the
			/// update span and 5% is added at once: Percentage 40 gives 36 and 2.
			/// </summary>
			public void Start()
			{
				if (Completed)
				{
					ParentCategory.CurrentValue -= Contribution;
					m_myContribution = 0;
					m_currentNumberOfSteps = 0;
					m_currentIncrementStart = 0;
					m_completed = false;
				}
				
				m_activePercentagePerUpdate = Percentage * 9d / 10;

				AddContribution(Percentage * 1d / 20);
			}

			/// <summary>
			/// Adding the full Percentage is clamped to the remaining amount, which fills the
			/// entry.
			/// </summary>
			public void Complete()
			{
				AddContribution(Percentage);
				m_completed = true;
			}

			/// <summary>
			/// Example after Start with Percentage 40, contribution 2 and four steps: (40-2)/4*9/10
			/// = 8.55 per step.
			/// </summary>
			public void SetIncrement(int numberOfSteps)
			{
				m_numberOfSteps = numberOfSteps;
				m_currentNumberOfSteps = 0;
				m_currentIncrementStart = Contribution;

				// 10 % = 5 % start and 5 % end
				m_activePercentagePerUpdate = (Percentage - Contribution) / m_numberOfSteps * 9 / 10;
			}

			/// <summary>
			/// The extra percentage scales the per-step amount; 50 halves it.
			/// </summary>
			public void SetIncrement(int numberOfSteps, int percentage)
			{
				m_numberOfSteps = numberOfSteps;
				m_currentNumberOfSteps = 0;
				m_currentIncrementStart = Contribution;

				// 10 % = 5 % start and 5 % end
				m_activePercentagePerUpdate = (Percentage - Contribution) / m_numberOfSteps * 9 / 10 * percentage / 100;
			}

			/// <summary>
			/// Moves the contribution to start plus n times the per-step amount, so it returns to
			/// that target even after an earlier step was clamped. Example continuing SetIncrement:
			/// the first step gives 2+8.55 = 10.55 and the second gives 19.1.
			/// </summary>
			public void Step()
			{
				if (m_currentNumberOfSteps > m_numberOfSteps) { return; }

				m_currentNumberOfSteps += 1;
				AddContribution(m_activePercentagePerUpdate * m_currentNumberOfSteps - Contribution + m_currentIncrementStart);
			}

			/// <summary>
			/// Removes one per-step amount and clears Completed; AddContribution stops the total at
			/// zero.
			/// </summary>
			public void UndoStep()
			{
				m_currentNumberOfSteps -= 1;
				m_completed = false;
				AddContribution(-1 * m_activePercentagePerUpdate);
			}

			public void UndoContribution()
			{
				m_completed = false;
				m_currentNumberOfSteps = 0;
				AddContribution(-1 * m_myContribution);
			}

			#endregion
		}
		#endregion

		#region private Fields

		private readonly CategoriesCollectionClass CategoriesCollection;
        /// <summary>
        /// Set by ProgressBeginCategory, filled by ProgressAddCategory, then rescaled and reset by
        /// ProgressEndCategory; ProgressAddCategory needs it to be non-null.
        /// </summary>
        private Category m_currentBeginCategory;

		#endregion

		#region Public Events

		public event ProgressBarChangeEventHandler ProgressBarChanged;

		/// <summary>
		/// Defines whether the ProgressChanged Event should be fired for sub categores or
		/// only for the top category.
		/// </summary>
		[DefaultValue(false)]
		[Description("Defines whether the ProgressChanged Event should be fired for sub categores or only for the top category.")]
		public bool SubCategorizedProgressEvents { get; set; }

		/// <summary>
		/// Clamps the value, then reports it rounded with Convert.ToInt32, which rounds halves to
		/// even: 36.5 reports 36.
		/// </summary>
		private void OnProgressBarChanged(Category categ)
		{
		    if (categ.CurrentValue > categ.MaxValue)
		    {
		        categ.CurrentValue = categ.MaxValue;
		    }

            if (ProgressBarChanged != null)
                ProgressBarChanged(this, new ProgressBarChangeEventArgs(categ.MinValue, categ.MaxValue, Convert.ToInt32(categ.CurrentValue), categ.Name));
		}

		public void ClearValue()
		{
			CategoriesCollection.ClearValue();
		}

		public void Clear()
		{
			CategoriesCollection.Clear();
		}

		/// <summary>
		/// GetCategory returns null for an unknown name, so this throws NullReferenceException in
		/// that case.
		/// </summary>
		private double GetCurrentValue(string categoryName)
		{
			return CategoriesCollection.GetCategory(categoryName).CurrentValue;
		}

		public event StatusChangeEventHandler StatusChanged;
		/// <summary>
		/// A null or empty status raises no event.
		/// </summary>
		private void OnStatusChanged(string status)
		{
			if (status != null && status != string.Empty)
			{
				if (StatusChanged != null)
					StatusChanged(this, new StatusChangeEventArgs(status));
			}
		}

		public event EventHandler<ProgressBarCategoryEventArgs> ProgressCategoryStarted;

		public event EventHandler<ProgressBarCategoryEventArgs> ProgressCategoryCompleted;

		#endregion

		#region Public Functions

		/// <summary>
		/// Acts only on messages whose category equals the progress bar switch's display name.
		/// Unknown commands are ignored.
		/// </summary>
		public override void WriteTrace(DateTime timeStamp, string category, string subcategory, 
			TmTraceLevel level, string message, Exception exception, string callerLocator, 
			StackFrame stackframe, bool newLine)
		{
			if (category == RunInfoProvider.ProgressBarInfoClass.ProgressBarSwitch.DisplayName)
			{
				switch (subcategory)
				{
                    case "ProgressBeginCategory":
						{
                            // Field 0 is ignored; field 1 names the category.
                            string[] toAdd = message.Split(new[] { ';' });
                            CategoriesCollection.AddCategory(toAdd[1]);
                            m_currentBeginCategory = CategoriesCollection.GetCategory(toAdd[1]);
                            return;
						}
                    case "ProgressAddCategory":
						{
							// Format is name;percentage[;autoTimer]. Shares are raw weights until
							// ProgressEndCategory rescales them.
							string[] toAdd = message.Split(new[] { ';' });
							
                            m_currentBeginCategory.AddSubCategory(toAdd[0], Convert.ToInt32(toAdd[1]));
                            Progress value = m_currentBeginCategory.GetSubCategory(toAdd[0], false);

							if (toAdd.Length == 3)
							{
								value.AutoTimer = Convert.ToBoolean(toAdd[2]);
							}
                            return;
						}
					case "ProgressEndCategory":
						{
                            // Rescales the shares so they sum to about 100.
                            m_currentBeginCategory.Recal(Category.Resolution_MaxValue);
                            m_currentBeginCategory = null;
                            return;
						}
					case "ProgressStart":
						{
                            // Format is name[;percentage]; an override replaces the share before
                            // Start uses it. The started event is raised before Start runs.
                            string[] starting = message.Split(new[] { ';' });
							
							Progress value = CategoriesCollection.GetProgress(starting[0]);

							if (starting.Length == 2)
							{
								value.Percentage = Convert.ToInt32(starting[1]);
							}

					    	if (ProgressCategoryStarted != null)
						    	ProgressCategoryStarted(this, new ProgressBarCategoryEventArgs (value.Name, value.ParentCategory.Name));

							value.Start();

                            return;
					    }
				    case "ProgressSetIncrements":
					    {
						    // Format is name;steps;status[;autoTimer[;percentage]]. The status
						    // field is required, and only a message with five fields selects the
						    // scaled increment.
						    string[] starting = message.Split(new string[] { ";" }, StringSplitOptions.None);

						    Progress value = CategoriesCollection.GetProgress(starting[0]);

						    OnStatusChanged(starting[2]);

							if (starting.Length > 3)
								value.AutoTimer = Convert.ToBoolean(starting[3]);

						    if (starting.Length == 5)
						    {
							    value.SetIncrement(Convert.ToInt32(starting[1]), Convert.ToInt32(starting[4]));
						    }
						    else
						    {
							    value.SetIncrement(Convert.ToInt32(starting[1]));
						    }

						    return;
					    }
				    case "ProgressStep":
					    {
                            // Format is name[;status]; the status is reported after the step.
                            string[] completing = message.Split(new[] { ';' });

                            Progress value = CategoriesCollection.GetProgress(completing[0]);

                            value.Step();

						    if (completing.Length == 2)
						    {
							    OnStatusChanged(completing[1]);
						    }

                            return;
					    }
				    case "ProgressComplete":
					    {
                            // The whole message is the entry name.
                            Progress value = CategoriesCollection.GetProgress(message);

                            value.Complete();

						    if (ProgressCategoryCompleted != null)
						        ProgressCategoryCompleted(this, new ProgressBarCategoryEventArgs(value.Name, value.ParentCategory.Name));

                            return;
					    }
				    case "ProgressStatus":
					    {
						    OnStatusChanged(message);
                            return;
					    }
					case "ProgressClear":
						{
							// Field 1 names the entry and field 2 the mode, which is parsed
							// case-insensitively; field 0 is unused.
							string[] clearing = message.Split(new char[] { ';' });

							switch ((ProgressClear)Enum.Parse(typeof(ProgressClear), clearing[2], true))
							{
								case ProgressClear.All:
									{
										CategoriesCollection.ClearValue();
										break;
									}

								case ProgressClear.Single:
									{
										// Single undoes every entry in the named entry's category,
										// plus a nested category of the same name if one exists.
										Progress value = CategoriesCollection.GetProgress(clearing[1]);

										value.ParentCategory.ClearValue();

										Category value2 = CategoriesCollection.GetCategory(clearing[1]);

										if (value2 != null)
										{
											value2.ClearValue();
										}
										break;
									}

								case ProgressClear.Last:
									{
										Progress value = CategoriesCollection.GetProgress(clearing[1]);

										// Last removes one step from the named entry.
										value.UndoStep();
										break;
									}
							}

							return;
						}

					default:
						{
							return;
						}
				}
			}
				
		}

		#endregion
	}
}
