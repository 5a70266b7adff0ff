/*
 * Shows one CurveValues object on four sliders and as a polyline of its response curve, and edits
 * that same object in place when the user moves a slider. Slider moves have no effect until Values
 * is set. After that, each move rewrites all four slider-backed fields, redraws the curve and
 * raises ValuesChanged. The constructor does not set the label captions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ProfileEditorForms;

namespace ProFlightCombat.Components
{
	/// <summary>
	/// Edits one axis's curve values with sliders and draws the resulting curve.
	/// </summary>
	public partial class AxisResponseCurveControl : UserControl
	{
		private const int CURVE_POINTS = 100;
		private const double CANVAS_SIZE = 200;

		private CurveValues m_values;
		private Boolean m_showingValues;

		/// <summary>
		/// Raised when the user moves a slider; the change is already written into Values.
		/// </summary>
		public event EventHandler ValuesChanged;

		public CurveValues Values
		{
			get { return m_values; }
			set
			{
				m_values = value;
				// Each slider assignment raises ValueChanged. The flag keeps the handler from
				// copying the other sliders' old positions into the new values partway through.
				m_showingValues = true;
				w_deadzoneSlider.Value = value.Deadzone;
				w_upperSaturationSlider.Value = value.UpperSaturation;
				w_lowerSaturationSlider.Value = value.LowerSaturation;
				w_curvatureSlider.Value = value.Curvature;
				m_showingValues = false;
				DrawCurve();
			}
		}

		public AxisResponseCurveControl()
		{
			InitializeComponent();
		}

		public void ApplyLocalizationStrings()
		{
			w_deadzoneLabel.Content = Localize.Deadzone.ToUpper();
			w_upperSaturationLabel.Content = Localize.UpperSaturation.ToUpper();
			w_lowerSaturationLabel.Content = Localize.LowerSaturation.ToUpper();
			w_curvatureLabel.Content = Localize.Curvature.ToUpper();
		}

		/// <summary>
		/// A stick's input and output run from -1 to 1, a throttle's from 0 to 1.
		/// </summary>
		private void DrawCurve()
		{
			double low = m_values.CurveType == AxisResponseCurve.CurveType.Stick ? -1 : 0;
			PointCollection points = new PointCollection();
			for (int i = 0; i <= CURVE_POINTS; i++)
			{
				double input = low + (1 - low) * i / CURVE_POINTS;
				double output = AxisResponseCurve.Evaluate(m_values, input);
				// For a stick, i = 50 gives an input of 0 and x = 100. An output of 1 gives y = 0
				// at the top and -1 gives y = 200, since canvas y grows downward.
				points.Add(new Point(CANVAS_SIZE * i / CURVE_POINTS, CANVAS_SIZE * (1 - (output - low) / (1 - low))));
			}
			w_curve.Points = points;
		}

		private void Event_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (m_showingValues || m_values == null)
			{
				return;
			}
			// The casts drop any fraction toward zero. Centre and CurveType have no slider and
			// keep their values.
			m_values.Deadzone = (Int32)w_deadzoneSlider.Value;
			m_values.UpperSaturation = (Int32)w_upperSaturationSlider.Value;
			m_values.LowerSaturation = (Int32)w_lowerSaturationSlider.Value;
			m_values.Curvature = (Int32)w_curvatureSlider.Value;
			DrawCurve();
			if (ValuesChanged != null)
			{
				ValuesChanged(this, EventArgs.Empty);
			}
		}
	}
}
