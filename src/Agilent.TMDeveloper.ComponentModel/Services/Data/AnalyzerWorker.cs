using System;
using System.Data;
using System.IO;
using System.Collections;
using System.ComponentModel;

namespace Agilent.TMDeveloper.ComponentModel.Services.Data
{
	/// <summary>Analyzes the TM Components in an assembly</summary>
	[Serializable]
	public abstract class AnalyzerWorker
	{
		/// <summary>Analyze this type for TM component attributes</summary>
		public abstract void AnalyzeType(DataSet dataset, Type type, FileInfo asmFile);

		/// <summary>Determines whether the Type has a TmComponentCategoryAttribute with a category
		/// name matching the specified parameter.</summary>
		/// <param name="type">Type with component attributes</param>
		/// <param name="categoryName">The category name to look for in the TmComponentCategoryAttribute</param>
		/// <returns>true if the type contains a TmComponentCategoryAttribute with a matching category name</returns>
		protected bool CheckTmComponentCategory(Type type, string categoryName)
		{
			AttributeCollection attrs = TypeDescriptor.GetAttributes(type);
			// A type marked Explorable(false) never matches, whatever its category.
			if (attrs.Contains(new ExplorableAttribute(false)))
				return false;
			
			Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute catAttr = (Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute) attrs[typeof(Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute)];
			
			// Category names are compared exactly and case-sensitively.
			if (catAttr != null && catAttr.Category == categoryName)
				return true;
			return false;
		}

		/// <summary>Determines whether the Type has a TmComponentCategoryAttribute with a category
		/// name matching the specified category names.</summary>
		/// <param name="type">Type with component attributes</param>
		/// <param name="categoryNames">Array of category names to look for in the TmComponentCategoryAttribute</param>
		/// <returns>true if the type contains a TmComponentCategoryAttribute with a category name as any of the specified strings</returns>
		protected bool CheckTmComponentCategory(Type type, string[] categoryNames)
		{
			AttributeCollection attrs = TypeDescriptor.GetAttributes(type);
			
			if (attrs.Contains(new ExplorableAttribute(false)))
				return false;
			
			Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute catAttr = (Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute) attrs[typeof(Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute)];
			
			if (catAttr == null) 
				return false;
			else 
			{
				// An exact, case-sensitive match against any entry is needed, so an empty array
				// never matches.
				if (Array.IndexOf(categoryNames, catAttr.Category) == -1)
					return false;
			}
			return true; 
		}
	
		
		/// <summary>
		/// Extracts attributes of a component type to index
		/// </summary>
		/// <param name="dSet">Dataset with the list of components</param>
		/// <param name="type">Type with component attributes</param>
		/// <param name="asmFile">File to which the type belongs</param>
		/// <param name="category">Type of component to add</param>
		/// <returns>New DataRow of the component information</returns>
		protected virtual DataRow ExtractStandardInfo(DataSet dSet, Type type, FileInfo asmFile, string category)
		{
			// Defaults to the Allow filter and no resource kind.
			return ExtractStandardInfo(dSet, type, asmFile, category, ToolboxItemFilterType.Allow, string.Empty);
		}

		/// <summary>
		/// Extracts attributes of a component type to index
		/// </summary>
		/// <param name="dSet">Dataset with the list of components</param>
		/// <param name="type">Type with component attributes</param>
		/// <param name="asmFile">File to which the type belongs</param>
		/// <param name="category">Type of component to add</param>
		/// <param name="categoryFilter">Filter type for the component category attribute</param>
		/// <returns>New DataRow of the component information</returns>
		protected virtual DataRow ExtractStandardInfo(DataSet dSet, Type type, 
			FileInfo asmFile, string category, 
			ToolboxItemFilterType categoryFilter)
		{
			return ExtractStandardInfo(dSet, type, asmFile, category, categoryFilter, string.Empty);
		}

		
		/// <summary>
		/// Extracts attributes of a component type to index
		/// </summary>
		/// <param name="dSet">Dataset with the list of components</param>
		/// <param name="type">Type with component attributes</param>
		/// <param name="asmFile">File to which the type belongs</param>
		/// <param name="category">Type of component to add</param>
		/// <param name="resourceKind">Name of the ResourceKind enumeration for VISA resource file attribute.</param>
		/// <returns>New DataRow of the component information</returns>
		protected virtual DataRow ExtractStandardInfo(DataSet dSet, Type type, FileInfo asmFile, string category, string resourceKind)
		{
			return ExtractStandardInfo(dSet, type, asmFile, category, ToolboxItemFilterType.Allow, resourceKind);
		}
		
		/// <summary>
		/// Extracts attributes of a component type to index
		/// </summary>
		/// <param name="dSet">Dataset with the list of components</param>
		/// <param name="type">Type with component attributes</param>
		/// <param name="asmFile">File to which the type belongs</param>
		/// <param name="category">Type of component to add</param>
		/// <param name="categoryFilter">Filter type for the component category attribute</param>
		/// <param name="resourceKind">Name of the ResourceKind enumeration for VISA resource file attribute.</param>
		/// <returns>New DataRow of the component information</returns>
		protected virtual DataRow ExtractStandardInfo(DataSet dSet, Type type, 
			FileInfo asmFile, string category, 
			ToolboxItemFilterType categoryFilter, string resourceKind)
		{
			AttributeCollection attrs = TypeDescriptor.GetAttributes(type);
			// Expects the ComponentList table and every column written below to exist already, for
			// instance through AddColumn.
			DataTable dt = dSet.Tables["ComponentList"];
			DataRow newRow = dt.NewRow();

			newRow["AssemblyName"] = type.Assembly.FullName;
			newRow["Adapter"] = string.Empty;
			newRow["Category"] = category;

			Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute catAttr = (Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute) attrs[typeof(Agilent.TMFramework.ComponentModel.TmComponentCategoryAttribute)];
			// The attribute's filter wins only when it is something other than Allow; otherwise
			// the caller's categoryFilter is used.
			if (catAttr != null && catAttr.FilterType != ToolboxItemFilterType.Allow)
			{
				newRow["CategoryFilter"] = catAttr.FilterType.ToString();
			}
			else
			{
				newRow["CategoryFilter"] = categoryFilter;
			}

			// Only a non-empty resourceKind is checked, and null sorts before the empty string so
			// it skips the check. Enum.Parse with ignoreCase false throws ArgumentException for a
			// name that is not a ResourceKind member, matched case-sensitively.
			if (string.Compare(resourceKind, string.Empty) > 0)
			{
				if (Enum.Parse(typeof(ResourceKind),resourceKind,false) == null)
				{
					throw new ArgumentException(string.Format("resourceKind"));
				}
			}
			// Null is stored as an empty string, so this column is always set here.
			newRow["ResourceKind"] = (resourceKind == null) ? string.Empty : resourceKind;
			newRow["TypeName"] = type.FullName;
			
			newRow["ITmExecutable"] = 
				typeof(Agilent.TMFramework.ComponentModel.ITmExecutable).IsAssignableFrom(type);

			if (attrs[typeof(DescriptionAttribute)] != null)
				newRow["Description"] = ((DescriptionAttribute) attrs[typeof(DescriptionAttribute)]).Description;

			if (attrs[typeof(DocumentLocationAttribute)] != null)
				newRow["DocumentLocation"] = ArrayToString(((DocumentLocationAttribute) attrs[typeof(DocumentLocationAttribute)]).DocumentLocation);
			
			if (attrs[typeof(KeywordsAttribute)] != null)
			{
				string[] kws = ((KeywordsAttribute) attrs[typeof(KeywordsAttribute)]).Keywords;
				newRow["Keywords"] = ArrayToString(kws);
			}	
			
			if (attrs[typeof(AuthorAttribute)] != null)
				newRow["Author"] = ((AuthorAttribute) attrs[typeof(AuthorAttribute)]).Author;

			if (attrs[typeof(OrganizationAttribute)] != null)
				newRow["Organization"] = ((OrganizationAttribute) attrs[typeof(OrganizationAttribute)]).Organization;

			if (attrs[typeof(SourceVersionAttribute)] != null)
				newRow["SourceVersion"] = ((SourceVersionAttribute) attrs[typeof(SourceVersionAttribute)]).SourceVersion;

			// With no file, the date and CodeBase columns are left unset.
			if (asmFile != null)
			{
				newRow["CreationDate"] = asmFile.CreationTime;
				newRow["ModifiedDate"] = asmFile.LastWriteTime;

				newRow["CodeBase"] = ResolveCodeBase(type, asmFile.FullName);
			}
				
			newRow["AssemblyVersion"] = type.Assembly.GetName(false).Version;

			object[] newRowkey = new object[] {newRow["AssemblyName"], newRow["TypeName"]};
			// Rows.Contains and Rows.Find with a key array need the ComponentList primary key to
			// be AssemblyName then TypeName, or they throw. Only one row is kept per type per
			// assembly identity.
			if (dt.Rows.Contains(newRowkey))
			{ 
				// Avoid duplicates - Always use latest information if conflicts exist
				DataRow oldRow = dt.Rows.Find(newRowkey);
				// A missing date reads as DBNull and counts as DateTime.MinValue, so a row built
				// without an assembly file loses to any row that has one.
				DateTime oldModDate = (oldRow["ModifiedDate"] is DateTime) ? (DateTime) oldRow["ModifiedDate"] : DateTime.MinValue;
				DateTime newModDate = (newRow["ModifiedDate"] is DateTime) ? (DateTime) newRow["ModifiedDate"] : DateTime.MinValue;
				// The row whose file was written most recently wins. On a tie, the earlier created
				// file wins, and if both dates match the existing row stays.
				if (oldModDate < newModDate)
				{
					// Replace information with info read later
					dt.Rows.Remove(oldRow);
					dt.Rows.Add(newRow);
				}
				else if (oldModDate == newModDate)
				{
					DateTime oldCreDate = (oldRow["CreationDate"] is DateTime) ? (DateTime) oldRow["CreationDate"] : DateTime.MinValue;
					DateTime newCreDate = (newRow["CreationDate"] is DateTime) ? (DateTime) newRow["CreationDate"] : DateTime.MinValue;
					if (newCreDate < oldCreDate)
					{
						// Replace information with info read later
						dt.Rows.Remove(oldRow);
						dt.Rows.Add(newRow);
					}
				}
			}
			else
			{
				dt.Rows.Add(newRow);
			}	
			// When the existing row was kept, the returned row was never added, so changes made to
			// it do not reach the table.
			return newRow;
		}

		/// <summary>
		/// Determines whether the interface type should be indexed or not.
		/// </summary>
		/// <param name="t">Type of interface to analyze</param>
		/// <returns>True to include this interface in indexing operation</returns>
		protected virtual bool IncludeInterface(Type t)
		{
			// This will exclude all interfaces from indexing
			return false;
		}

		/// <summary>
		/// Indexes the Interfaces supported by the component for the specified CatalogRow.
		/// </summary>
		/// <param name="dRow">Row to edit for interface attributes</param>
		/// <param name="type">Type to analyze</param>
		protected void ExtractInterfaces(DataRow dRow, Type type)
		{
			ArrayList list = new ArrayList();

			foreach (Type t in type.GetInterfaces())
			{
				if (IncludeInterface(t))
				{
					string assemblyCodeBase = t.Assembly.CodeBase;
					// For an interface loaded from the global assembly cache, a file of the same
					// name next to the component assembly is preferred. For example, a component
					// at C:\Tools\Comp.dll and a cached Iface.dll probe C:\Tools\Iface.dll. Both
					// CodeBase values must be absolute URIs or the Uri constructor throws.
					if (t.Assembly.GlobalAssemblyCache)
					{
						// Prefer a local copy of the interface assembly next to the component assembly
						Uri localAsmLocation = new Uri(type.Assembly.CodeBase);
						string directoryPath = Path.GetDirectoryName(localAsmLocation.LocalPath);
						Uri gacAsmLocation = new Uri(t.Assembly.CodeBase);
						string probedFile = Path.Combine(directoryPath, Path.GetFileName(gacAsmLocation.LocalPath));
						Uri directoryUri = new Uri(probedFile);
						if (File.Exists(probedFile))
						{
							// Override the global assembly codebase with the local value
							assemblyCodeBase = directoryUri.ToString();
						}
					}
					// Each entry is the assembly-qualified name and the codebase, separated by
					// ';'.
					list.Add(string.Format("{0};{1}", t.AssemblyQualifiedName, assemblyCodeBase));
				}
			}

			// An empty list stores an empty string, not "||".
			dRow["Interfaces"] = ArrayToString(list);
		}

		/// <summary>
		/// Converts an arraylist of string to one concatinated string.
		/// </summary>
		/// <param name="stringArrayList">An ArrayList of type string.</param>
		/// <returns>A string of tokenized ArrayList members.</returns>
		protected string ArrayToString(ArrayList stringArrayList)
		{
			if (stringArrayList.Count == 0)
				return string.Empty;
			// For example, "a" and "b" give "|a|b|", so every element, including the first and
			// last, is bounded by '|'. Any non-string element makes ToArray throw
			// InvalidCastException.
			return string.Format("|{0}|", string.Join("|",(string[])stringArrayList.ToArray(typeof(string))));
		}

		/// <summary>
		/// Converts string array into one concatinated string, where elements are 
		/// seperated by '|' to ensure that every element can be extracted later.
		/// </summary>
		/// <param name="stringarray">Array of string.</param>
		/// <returns>String of tokonized members.</returns>
		protected string ArrayToString(string[] stringarray)
		{
			// A null first element is treated like an empty array, while a null array throws.
			if (stringarray.Length == 0 || stringarray[0] == null)
				return string.Empty;
			return string.Format("|{0}|",string.Join("|",stringarray));
		}

		/// <summary>
		/// Adds a column to the dataset if an existing column does not exist
		/// </summary>
		/// <param name="dset">Dataset to add to</param>
		/// <param name="name">Column name.</param>
		/// <param name="type">Column type.</param>
		protected void AddColumn(DataSet dset, string name, Type type)
		{
			// An existing column of the same name is kept even if its type differs.
			if (dset.Tables["ComponentList"].Columns[name] == null)
			{
				DataColumn newCategoryColumn = new DataColumn(name, type);
				newCategoryColumn.Unique = false;
				newCategoryColumn.ReadOnly = false;
				newCategoryColumn.AutoIncrement = false;
				dset.Tables["ComponentList"].Columns.Add(newCategoryColumn);
			}
		}

		private string ResolveCodeBase(Type type, string assemblyPath)
		{
			string resultPath = type.Assembly.CodeBase;
			// For an assembly from the global assembly cache, the scanned file's path is recorded
			// as a file URI instead of the cache location.
			if (type.Assembly.GlobalAssemblyCache)
			{
				// Use the scanned file's location instead of the global assembly cache
				Uri localAsmLocation = new Uri(assemblyPath);
				resultPath = localAsmLocation.ToString();
			}
			return resultPath;
		}
	}
}
