/*
 * Event data asking handlers whether a configuration should be saved or discarded.
 */
using System;

namespace Agilent.TMDeveloper.ComponentModel.Services.Station
{
	public class SaveDiscardEventArgs : EventArgs
	{
		private readonly ConfigurationInfo m_Configuration;
		private SaveDiscardDecision m_Answer;

		public SaveDiscardEventArgs(ConfigurationInfo configuration)
		{
			m_Configuration = configuration;
		}

		public SaveDiscardDecision Answer
		{
			get { return m_Answer; }
			// Save always wins: once any handler answers Save, a later Discard is ignored, and
			// values other than Save or Discard are dropped.
			set
			{
				if (value == SaveDiscardDecision.Save)
				{
					m_Answer = value;
				}
				else
				{
					if (value == SaveDiscardDecision.Discard && m_Answer != SaveDiscardDecision.Save)
					{
						m_Answer = value;
					}
				}
			}
		}

		public ConfigurationInfo Configuration
		{
			get { return m_Configuration; }
		}
	}
}
