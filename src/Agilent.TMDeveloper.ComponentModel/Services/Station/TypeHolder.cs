/*
 * Describes a type by its category, technology data and TypeInformation. It also holds the
 * interfaces the type implements, parsed from a pipe-separated list.
 */
using System;
using System.Collections;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	internal class TypeHolder
	{
		private readonly string m_Category;
		private readonly ArrayList m_Interfaces;
		private readonly string m_TechnologyData;
		private readonly TypeInformation m_Type;

		internal TypeHolder(string category, string technologyData, TypeInformation type, string interfaceList)
		{
			m_Category = category;
			m_TechnologyData = technologyData;
			m_Interfaces = new ArrayList();
			m_Type = type;
			string[] typeArray = interfaceList.Split(new char[] { '|' });
			foreach (string item in typeArray)
			{
				// Empty entries, such as those from a leading, trailing or doubled '|', are
				// skipped, so only non-empty names are parsed.
				if (string.Compare(item, string.Empty) > 0)
				{
					m_Interfaces.Add(TypeInformation.ParseType(item));
				}
			}
		}

		internal string Category
		{
			get { return m_Category; }
		}

		internal string TechnologyData
		{
			get { return m_TechnologyData; }
		}

		internal TypeInformation Type
		{
			get { return m_Type; }
		}

		internal TypeInformation[] Interfaces
		{
			// Builds a new array on each call, so callers cannot change the stored list.
			get { return (TypeInformation[])m_Interfaces.ToArray(typeof(TypeInformation)); }
		}
	}
}
