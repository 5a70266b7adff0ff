/*
 * Sends brightness and colour changes from its controls to every device in the list as they
 * happen. On Close it sends a save-to-EEPROM feature report to each device that has a control
 * interface, then hides itself and shows PropertiesButton again. Device must be given a non-null
 * list, and PropertiesButton must be set before Close is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ProFlightCombat;
using ProFlightCombat.Rhino.Devices;

namespace X_56_Rhino.Pages
{
	/// <summary>
	/// The LED overlay: brightness and colour go to every device in the list, and closing saves
	/// them to each device's EEPROM.
	/// </summary>
	public partial class LedPropertiesView : UserControl
	{
		private List<X56RhinoDevice> m_devices;
		private Boolean m_showingBrightness;

		/// <summary>
		/// The page's LED button, hidden while the overlay is open.
		/// </summary>
		public Button PropertiesButton { get; set; }

		public List<X56RhinoDevice> Device
		{
			get { return m_devices; }
			set
			{
				m_devices = value;
				if (m_devices.Count > 0)
				{
					// Setting the slider raises ValueChanged. The flag stops the handler from
					// writing the first device's brightness back to every device, and only that
					// first device's value is shown.
					m_showingBrightness = true;
					w_brightnessSlider.Value = m_devices[0].Brightness;
					m_showingBrightness = false;
				}
			}
		}

		public LedPropertiesView()
		{
			InitializeComponent();
			w_brightnessLabel.Content = Localize.LEDBrightness.ToUpper();
			w_closeButton.Content = Localize.Close.ToUpper();
		}

		private void Event_BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (m_showingBrightness)
			{
				return;
			}
			foreach (X56RhinoDevice device in m_devices)
			{
				device.Brightness = (Int32)e.NewValue;
			}
		}

		private void Event_ColourPicker_CurrentColourChanged(object sender, EventArgs e)
		{
			foreach (X56RhinoDevice device in m_devices)
			{
				device.Colour = w_LedProperties.CurrentColour;
			}
		}

		private void Event_CloseButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (X56RhinoDevice device in m_devices)
			{
				if (device.Control != null)
				{
					// The packet is the three bytes SAVE_TO_EEPROM, REQUEST_SET and 0, with no
					// payload. A device without a control interface is skipped.
					device.Control.SetFeature(FeatureIds.SaveToEepromPacket());
				}
			}
			Visibility = Visibility.Hidden;
			Opacity = 0;
			PropertiesButton.Visibility = Visibility.Visible;
			PropertiesButton.Opacity = 1;
		}
	}
}
