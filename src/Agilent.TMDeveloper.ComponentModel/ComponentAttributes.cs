using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Whether a component is shown in the explorers; false hides it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExplorableAttribute : Attribute
	{
		private readonly bool m_explorable;

		public ExplorableAttribute(bool explorable)
		{
			m_explorable = explorable;
		}

		/// <summary>
		/// Whether the component is shown in the explorers; false hides it.
		/// </summary>
		public bool Explorable
		{
			get { return m_explorable; }
		}
	}

	/// <summary>
	/// Where a component's documents are found.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DocumentLocationAttribute : Attribute
	{
		private readonly string[] m_documentLocation;

		public DocumentLocationAttribute(params string[] documentLocation)
		{
			m_documentLocation = documentLocation;
		}

		/// <summary>
		/// Where the component's documents are found.
		/// </summary>
		public string[] DocumentLocation
		{
			get { return m_documentLocation; }
		}
	}

	/// <summary>
	/// Keywords by which a component can be found.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class KeywordsAttribute : Attribute
	{
		private readonly string[] m_keywords;

		public KeywordsAttribute(params string[] keywords)
		{
			m_keywords = keywords;
		}

		/// <summary>
		/// Keywords by which the component can be found.
		/// </summary>
		public string[] Keywords
		{
			get { return m_keywords; }
		}
	}

	/// <summary>
	/// The author of a component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AuthorAttribute : Attribute
	{
		private readonly string m_author;

		public AuthorAttribute(string author)
		{
			m_author = author;
		}

		/// <summary>
		/// The author of the component.
		/// </summary>
		public string Author
		{
			get { return m_author; }
		}
	}

	/// <summary>
	/// The organization that made a component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class OrganizationAttribute : Attribute
	{
		private readonly string m_organization;

		public OrganizationAttribute(string organization)
		{
			m_organization = organization;
		}

		/// <summary>
		/// The organization that made the component.
		/// </summary>
		public string Organization
		{
			get { return m_organization; }
		}
	}

	/// <summary>
	/// The version of a component's source.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SourceVersionAttribute : Attribute
	{
		private readonly string m_sourceVersion;

		public SourceVersionAttribute(string sourceVersion)
		{
			m_sourceVersion = sourceVersion;
		}

		/// <summary>
		/// The version of the component's source.
		/// </summary>
		public string SourceVersion
		{
			get { return m_sourceVersion; }
		}
	}

	/// <summary>
	/// Whether a measurement or connection module reports measurement uncertainty.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SupportsMeasurementUncertaintyAttribute : Attribute
	{
		private readonly bool m_supportsUncertainty;

		public SupportsMeasurementUncertaintyAttribute(bool supportsUncertainty)
		{
			m_supportsUncertainty = supportsUncertainty;
		}

		/// <summary>
		/// Whether a measurement or connection module reports measurement uncertainty.
		/// </summary>
		public bool SupportsUncertainty
		{
			get { return m_supportsUncertainty; }
		}
	}
}
