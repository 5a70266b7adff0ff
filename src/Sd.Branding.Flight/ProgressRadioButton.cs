using System;
using System.Windows.Controls;

namespace ProFlightCombat.Components
{
	/// <summary>
	/// An axis radio that marks changes not yet applied with a " *" after its text.
	/// </summary>
	public class ProgressRadioButton : RadioButton
	{
		private string m_text;
		private Boolean m_inProgress;

		public string Text
		{
			get { return m_text; }
			set { m_text = value; UpdateContent(); }
		}

		public Boolean InProgress
		{
			get { return m_inProgress; }
			set { m_inProgress = value; UpdateContent(); }
		}

		private void UpdateContent()
		{
			Content = m_inProgress ? m_text + " *" : m_text;
		}
	}
}
