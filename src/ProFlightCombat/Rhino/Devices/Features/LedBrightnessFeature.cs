/*
 * Holds one LED brightness byte as a one-byte feature payload; setting Brightness raises the
 * change event only when the byte differs, while writing Payload after a read raises nothing.
 */
using System;

namespace ProFlightCombat.Rhino.Devices.Features
{
	public class LedBrightnessFeature : FeatureBase
	{
		private byte m_brightness;

		public byte Brightness
		{
			get { return m_brightness; }
			set
			{
				if (m_brightness != value)
				{
					m_brightness = value;
					OnFeatureVariableChanged();
				}
			}
		}

		public override Object GetValue()
		{
			return m_brightness;
		}

		internal override byte[] Payload
		{
			get { return new byte[] { m_brightness }; }
			set { m_brightness = value[0]; }
		}
	}
}
