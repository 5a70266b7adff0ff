/*
 * Holds an LED colour as three bytes, R, G and B, in a nested Colour object, which is also the
 * feature's payload. Setting Rgb to different bytes raises the owning feature's change event;
 * Payload reads and writes the same array without raising it.
 */
using System;
using System.Linq;

namespace ProFlightCombat.Rhino.Devices.Features
{
	public class LedRgbColourFeature : FeatureBase
	{
		public class Colour
		{
			private readonly LedRgbColourFeature m_feature;
			internal byte[] m_rgb = new byte[3];

			internal Colour(LedRgbColourFeature feature)
			{
				m_feature = feature;
			}

			/// <summary>
			/// R, G, B; black at first.
			/// </summary>
			public byte[] Rgb
			{
				get { return m_rgb; }
				set
				{
					// Compares by content, so assigning a new array with equal bytes raises
					// nothing.
					if (!m_rgb.SequenceEqual(value))
					{
						m_rgb = value;
						m_feature.OnFeatureVariableChanged();
					}
				}
			}
		}

		public Colour ColourValue { get; private set; }

		public LedRgbColourFeature()
		{
			ColourValue = new Colour(this);
		}

		public override Object GetValue()
		{
			return ColourValue.Rgb;
		}

		internal override byte[] Payload
		{
			get { return ColourValue.m_rgb; }
			set { ColourValue.m_rgb = value; }
		}
	}
}
