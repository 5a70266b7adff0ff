/*
 * Wraps a device with two LED features, brightness and RGB colour, kept in the Features dictionary
 * under keys 2 and 3. Getters read the feature's cached value. Setters update the feature and then
 * send its set command through Control. The two change events pass subscriptions straight to each
 * feature's FeatureVariableChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Zalvazo.Devices;
using ProFlightCombat.Rhino.Devices;
using ProFlightCombat.Rhino.Devices.Features;

namespace X_56_Rhino
{
	public class X56RhinoDevice : RhinoDevice
	{
		private const byte RHINO_LED_BRIGHTNESS = 2;
		private const byte RHINO_LED_RGB = 3;
		private const byte REPORT_TYPE_SET = 9;
		private const byte FUNCTION_ID_VIRTUAL_MASTER_GROUP = 1;

		public event EventHandler BrightnessChanged
		{
			add { Features[RHINO_LED_BRIGHTNESS].FeatureVariableChanged += value; }
			remove { Features[RHINO_LED_BRIGHTNESS].FeatureVariableChanged -= value; }
		}

		public event EventHandler ColourChanged
		{
			add { Features[RHINO_LED_RGB].FeatureVariableChanged += value; }
			remove { Features[RHINO_LED_RGB].FeatureVariableChanged -= value; }
		}

		public int Brightness
		{
			get { return Convert.ToInt32(Features[RHINO_LED_BRIGHTNESS].GetValue()); }
			set
			{
				// Without a Control the setter returns silently and skips even the range check.
				if (Control != null)
				{
					// The check keeps the byte cast from wrapping: 300 would otherwise become 44.
					if (value < 0 || value > 100)
					{
						throw new ArgumentOutOfRangeException("value", "Brightness values are from 0 to 100");
					}
					((LedBrightnessFeature)Features[RHINO_LED_BRIGHTNESS]).Brightness = (byte)value;
					// The second GetCommand argument is 0 here, where BroadcastLedBrightness
					// passes FUNCTION_ID_VIRTUAL_MASTER_GROUP.
					Control.SetFeature(Features[RHINO_LED_BRIGHTNESS].GetCommand(REPORT_TYPE_SET, 0));
				}
			}
		}

		public Color Colour
		{
			get
			{
				// Only the first three bytes are read, taken as red, green and blue.
				byte[] rgb = (byte[])Features[RHINO_LED_RGB].GetValue();
				return Color.FromRgb(rgb[0], rgb[1], rgb[2]);
			}
			set
			{
				if (Control != null)
				{
					((LedRgbColourFeature)Features[RHINO_LED_RGB]).ColourValue.Rgb = new byte[] { value.R, value.G, value.B };
					// Alpha is dropped; only R, G and B reach the feature before the set command
					// is sent, and there is no Control-less fallback.
					Control.SetFeature(Features[RHINO_LED_RGB].GetCommand(REPORT_TYPE_SET, 0));
				}
			}
		}

		public X56RhinoDevice(UInt16 vid, UInt16 pid)
			: base(vid, pid)
		{
			// The constructor fills Features, so both event accessors and every property rely on
			// keys 2 and 3 being present.
			Features = new Dictionary<byte, FeatureBase>() { { RHINO_LED_BRIGHTNESS, new LedBrightnessFeature() }, { RHINO_LED_RGB, new LedRgbColourFeature() } };
		}

		/// <summary>
		/// This sends the same set command as Brightness but addresses
		/// FUNCTION_ID_VIRTUAL_MASTER_GROUP instead of 0, with the same 0..100 check. It does
		/// nothing without a Control.
		/// </summary>
		public void BroadcastLedBrightness(int value)
		{
			if (Control == null) return;
			if (value < 0 || value > 100)
			{
				throw new ArgumentOutOfRangeException("value", "Brightness values are from 0 to 100");
			}
			((LedBrightnessFeature)Features[RHINO_LED_BRIGHTNESS]).Brightness = (byte)value;
			Control.SetFeature(Features[RHINO_LED_BRIGHTNESS].GetCommand(REPORT_TYPE_SET, FUNCTION_ID_VIRTUAL_MASTER_GROUP));
		}
	}
}
