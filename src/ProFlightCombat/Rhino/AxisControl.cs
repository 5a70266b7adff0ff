using System;
using ProFlightCombat.Components;
using ProfileEditorForms;

namespace ProFlightCombat.Rhino
{
	/// <summary>
	/// One axis of a curve screen: the values being edited, the values on the part, and its radio.
	/// </summary>
	public class AxisControl
	{
		public Int32 BitCount { get; private set; }
		public CurveValues CurrentValues { get; private set; }
		public CurveValues StoredValues { get; private set; }
		public ProgressRadioButton Radio { get; private set; }

		public UInt32 HidId
		{
			get { return CurrentValues.HidId; }
		}

		public Boolean IsModified
		{
			get { return !CurrentValues.IsEqual(StoredValues); }
		}

		/// <summary>
		/// Both copies are new objects, so the caller may reuse its values for the next axis.
		/// </summary>
		public AxisControl(Int32 bitCount, ProgressRadioButton radio, CurveValues values)
		{
			BitCount = bitCount;
			Radio = radio;
			CurrentValues = Copy(values);
			StoredValues = Copy(values);
		}

		private static CurveValues Copy(CurveValues values)
		{
			return new CurveValues(values.HidId, values.CurveType, values.UpperSaturation, values.LowerSaturation, values.Deadzone, values.Centre, values.Curvature);
		}

		public void UpdateProgressRadioButtonState()
		{
			Radio.InProgress = IsModified;
		}
	}
}
