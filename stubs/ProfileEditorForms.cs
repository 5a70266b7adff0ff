// Stand-in for the maker's profile editor library: axis response curve values and their evaluation.
// Each value is per mille of the axis range.
using System;

namespace ProfileEditorForms
{
	public class CurveValues
	{
		public CurveValues(UInt32 hidId, AxisResponseCurve.CurveType curveType, Int32 upperSaturation, Int32 lowerSaturation, Int32 deadzone, Int32 centre, Int32 curvature)
		{
			HidId = hidId;
			CurveType = curveType;
			UpperSaturation = upperSaturation;
			LowerSaturation = lowerSaturation;
			Deadzone = deadzone;
			Centre = centre;
			Curvature = curvature;
		}

		public UInt32 HidId { get; set; }
		public AxisResponseCurve.CurveType CurveType { get; set; }
		public Int32 UpperSaturation { get; set; }
		public Int32 LowerSaturation { get; set; }
		public Int32 Deadzone { get; set; }
		public Int32 Centre { get; set; }
		public Int32 Curvature { get; set; }

		public void CopyCurveValues(CurveValues other)
		{
			HidId = other.HidId;
			CurveType = other.CurveType;
			UpperSaturation = other.UpperSaturation;
			LowerSaturation = other.LowerSaturation;
			Deadzone = other.Deadzone;
			Centre = other.Centre;
			Curvature = other.Curvature;
		}

		/// <summary>
		/// Compares the curve members; HidId is not part of the curve.
		/// </summary>
		public Boolean IsEqual(CurveValues other)
		{
			return CurveType == other.CurveType && UpperSaturation == other.UpperSaturation && LowerSaturation == other.LowerSaturation
				&& Deadzone == other.Deadzone && Centre == other.Centre && Curvature == other.Curvature;
		}
	}

	public class AxisResponseCurve
	{
		public enum CurveType
		{
			Stick,
			Throttle
		}

		/// <summary>
		/// Stick: input from -1 to 1 around the centre. Throttle: input from 0 to 1, the deadzone at the bottom.
		/// </summary>
		public static Double Evaluate(CurveValues values, Double input)
		{
			Double x = Math.Abs(input);
			Double deadzone = values.Deadzone / 1000.0;
			if (x <= deadzone)
			{
				return 0;
			}
			Double saturation = (values.CurveType == CurveType.Stick && input < 0 ? values.LowerSaturation : values.UpperSaturation) / 1000.0;
			Double t = Math.Min(1, (x - deadzone) / Math.Max(saturation - deadzone, 0.001));
			return Math.Sign(input) * Math.Pow(t, 1 + values.Curvature / 250.0);
		}
	}
}
