/*
 * Holds the English captions as static readonly strings that the screens read directly. The
 * screens shown upper-case most of them for buttons and labels, so the case written here shows
 * only where a string is used as it stands.
 */
namespace ProFlightCombat
{
	/// <summary>
	/// The English strings that the screens show.
	/// </summary>
	public static class Localize
	{
		public static readonly string Stick = "Stick";
		public static readonly string AxisModification = "Axis modification";
		public static readonly string Axis = "Axis";
		public static readonly string Rudder = "Rudder";
		public static readonly string Spring = "Spring";
		public static readonly string Value = "Value";
		public static readonly string Green = "Green";
		public static readonly string Yellow = "Yellow";
		public static readonly string Red = "Red";
		public static readonly string Blue = "Blue";
		public static readonly string Back = "Back";
		public static readonly string Undo = "Undo";
		public static readonly string Apply = "Apply";
		/// <summary>
		/// The recalibration window uses this as is for its title and upper-cased for its button,
		/// so changing it alters both.
		/// </summary>
		public static readonly string CalibrateAxes = "Calibrate axes";
		public static readonly string Throttle = "Throttle";
		public static readonly string Rotary = "Rotary";
		public static readonly string SelectDeviceToModify = "Select device to modify";
		public static readonly string LEDBrightness = "LED brightness";
		public static readonly string Deadzone = "Deadzone";
		public static readonly string UpperSaturation = "Upper saturation";
		public static readonly string LowerSaturation = "Lower saturation";
		public static readonly string Curvature = "Curvature";
		public static readonly string Close = "Close";
	}
}
