using System;

namespace ProFlightCombat.Rhino.Devices
{
	/// <summary>
	/// A feature report is: report id, request type, function id, then the payload.
	/// </summary>
	public static class FeatureIds
	{
		public const byte GROUP_ID = 4;
		public const byte SAVE_TO_EEPROM = 5;
		public const byte REQUEST_SET = 9;
		public const byte REQUEST_GET = 1;
		public const byte HEADER_LENGTH = 3;

		public static byte[] SaveToEepromPacket()
		{
			return new byte[] { SAVE_TO_EEPROM, REQUEST_SET, 0 };
		}
	}
}
