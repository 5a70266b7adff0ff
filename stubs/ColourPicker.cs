// Stand-in for the maker's WPF control library: a colour picker with R, G and B sliders and a swatch.
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib
{
	public class ColourPicker : UserControl
	{
		readonly Slider[] m_sliders = new Slider[3];
		readonly Border m_swatch = new Border() { Height = 24 };
		Boolean m_settingColour;

		/// <summary>
		/// Raised when the user moves a slider, not when CurrentColour is set from code.
		/// </summary>
		public event EventHandler CurrentColourChanged;

		public Color CurrentColour
		{
			get { return Color.FromRgb((byte)m_sliders[0].Value, (byte)m_sliders[1].Value, (byte)m_sliders[2].Value); }
			set
			{
				m_settingColour = true;
				m_sliders[0].Value = value.R;
				m_sliders[1].Value = value.G;
				m_sliders[2].Value = value.B;
				m_settingColour = false;
			}
		}

		public ColourPicker()
		{
			StackPanel panel = new StackPanel();
			for (int i = 0; i < m_sliders.Length; i++)
			{
				m_sliders[i] = new Slider() { Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1 };
				m_sliders[i].ValueChanged += Event_Slider_ValueChanged;
				panel.Children.Add(m_sliders[i]);
			}
			panel.Children.Add(m_swatch);
			m_swatch.Background = new SolidColorBrush(CurrentColour);
			Content = panel;
		}

		void Event_Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
		{
			m_swatch.Background = new SolidColorBrush(CurrentColour);
			if (!m_settingColour && CurrentColourChanged != null)
			{
				CurrentColourChanged(this, EventArgs.Empty);
			}
		}
	}
}
