using System;

namespace Agilent.TMDeveloper.ComponentModel
{
	/// <summary>
	/// Names the report template a report system uses for a results field.
	/// </summary>
	public sealed class ReportTemplateAttribute : Attribute
	{
		private readonly string m_system;
		private readonly string m_templateId;
		private readonly string m_template;

		/// <summary>
		/// A template of a report system.
		/// </summary>
		/// <param name="system">The report system.</param>
		/// <param name="templateId">The identifier of the template.</param>
		/// <param name="template">The template file.</param>
		public ReportTemplateAttribute(string system, string templateId, string template)
		{
			m_system = system;
			m_templateId = templateId;
			m_template = template;
		}

		/// <summary>
		/// The report system.
		/// </summary>
		public string System
		{
			get { return m_system; }
		}

		/// <summary>
		/// The identifier of the template.
		/// </summary>
		public string TemplateId
		{
			get { return m_templateId; }
		}

		/// <summary>
		/// The template file.
		/// </summary>
		public string Template
		{
			get { return m_template; }
		}
	}
}
