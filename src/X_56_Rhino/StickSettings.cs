/*
 * Lets the user edit response curves for the stick's axes and recalibrate its X and Y axes. The
 * constructor builds a ResponseCurveMediator around w_curveEditor, registers five axes with it,
 * and wires its four events to handlers that toggle the control grid and the Undo, Apply and
 * Calibrate buttons. Every Device read or write goes straight through to that mediator. Apply and
 * Undo clicks are forwarded to the mediator, and the Back button raises the bubbling BackClicked
 * event for a parent to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ProFlightCombat;
using ProFlightCombat.Rhino;
using ProFlightCombat.Rhino.Devices;
using ProFlightCombat.Rhino.Pages;
using Zalvazo.WPF_ControlLib;
using ProfileEditorForms;

namespace X_56_Rhino
{

	public partial class StickSettings : UserControl
	{
		/// <summary>
		/// These are constants because the recalibration handler looks axes up by these same ids
		/// after InitializeAxis has registered them.
		/// </summary>
		private const uint X_AXIS_HID_ID = 0x00010030;
		private const uint Y_AXIS_HID_ID = 0x00010031;
		private const uint Z_AXIS_HID_ID = 0x00010035;

		/// <summary>
		/// The event is registered once for the type with bubbling, so any ancestor element can
		/// handle BackClicked without holding a reference to this control.
		/// </summary>
		public static readonly RoutedEvent BackClickedEvent = EventManager.RegisterRoutedEvent("BackClicked",
			RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StickSettings));

		/// <summary>
		/// One args object is built with the field and raised again on every Back click.
		/// </summary>
		private RoutedEventArgs m_backButtonEventArgs = new RoutedEventArgs(BackClickedEvent);
		private ResponseCurveMediator m_mediator;

		public event RoutedEventHandler BackClicked
		{
			add { AddHandler(BackClickedEvent, value); }
			remove { RemoveHandler(BackClickedEvent,value); }
		}

		public RhinoDevice Device

		{
			get { return m_mediator.Device; }
			set { m_mediator.Device = value; }
		}
		
		public StickSettings()
		{
			// InitializeComponent must run first because the mediator is built around
			// w_curveEditor, which it creates.
			InitializeComponent();
			m_mediator =new ResponseCurveMediator(w_curveEditor);
			m_mediator.DisableApply += Event_DisableApply;
			m_mediator.DisableUi += Event_DisableUi;
			m_mediator.EnableApply += Event_EnableApply;
			m_mediator.EnableUi += Event_EnableUi;
			// The UI starts disabled and stays so until the mediator raises EnableUi; only then do
			// the grid, Undo and Calibrate become usable.
			DisableUi();
			InitializeAxis();
		}

		/// <summary>
		/// ApplyTemplate builds the radio's own template before IsChecked is set, so the X axis is
		/// the one selected once this control's template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			w_xAxisRadio.ApplyTemplate();
			w_xAxisRadio.IsChecked =true;
		}

		public void ApplyLocalizationStrings()
		{
			// Labels are upper-cased after lookup and section headers get a trailing " //"; the
			// curve editor localizes its own strings.
			w_title.Content= Localize.Stick.ToUpper()+" //";
			w_axisModificationLabel.Content = Localize.AxisModification.ToUpper() + " //";

			w_xAxisRadio.Text = "X "+ Localize.Axis.ToUpper();
			w_yAxisRadio.Text = "Y "+ Localize.Axis.ToUpper();
			w_rudderRadio.Text = Localize.Rudder.ToUpper();

			w_springLabel.Content= Localize.Spring.ToUpper();
			w_springValueLabel.Content= Localize.Value.ToUpper();
			w_greenSpringLabel.Content= Localize.Green.ToUpper();
			w_yellowSpringLabel.Content= Localize.Yellow.ToUpper();
			w_redSpringLabel.Content= Localize.Red.ToUpper();
			w_blueSpringLabel.Content= Localize.Blue.ToUpper();

			w_backButton.Content= Localize.Back.ToUpper();
			w_undoButton.Content = Localize.Undo.ToUpper();
			w_applyButton.Content = Localize.Apply.ToUpper();
			w_recalibrateButton.Content = Localize.CalibrateAxes.ToUpper();
			w_curveEditor.ApplyLocalizationStrings();
		}

		private void InitializeAxis()
		{
			// One CurveValues object serves every axis, and only HidId changes between the AddAxis
			// calls, so all five start with the same stick curve numbers; the first AddAxis
			// argument differs per axis (16, 16, 12, 8, 8).
			CurveValues values = new CurveValues(X_AXIS_HID_ID, AxisResponseCurve.CurveType.Stick, 1000, 1000, 0, 500, 0);
			m_mediator.AddAxis(16, w_xAxisRadio, values, false);

			values.HidId = Y_AXIS_HID_ID;
			m_mediator.AddAxis(16, w_yAxisRadio, values, false);
			
			
			values.HidId = Z_AXIS_HID_ID;
			m_mediator.AddAxis(12, w_rudderRadio, values, false);

			values.HidId = 0x00010034;
			m_mediator.AddAxis(8, w_stickYRadio, values, false);

			values.HidId = 0x00010033;
			m_mediator.AddAxis(8, w_stickXRadio, values, false);
		}

		/// <summary>
		/// Apply is left alone here: DisableUi turns it off, but only the mediator's EnableApply
		/// event turns it back on.
		/// </summary>
		private void EnableUi()
		{
			w_controlGrid.IsEnabled = true;
			w_undoButton.IsEnabled = true;
			w_recalibrateButton.IsEnabled = true;
		}

		private void DisableUi()
		{
			w_controlGrid.IsEnabled = false;
			w_undoButton.IsEnabled = false;
			w_applyButton.IsEnabled = false;
			w_recalibrateButton.IsEnabled = false;
		}

		private void Event_BackButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(m_backButtonEventArgs);
		}

		private void Event_ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			m_mediator.Apply();
		}
		
		private void Event_UndoButton_Click(object sender, RoutedEventArgs e)
		{
			m_mediator.Undo();
		}

		private void Event_EnableUi(object sender, System.EventArgs e)
		{
			EnableUi();
		}

		private void Event_EnableApply(object sender, System.EventArgs e)
		{
			w_applyButton.IsEnabled = true;

		}

		private void Event_DisableUi(object sender, System.EventArgs e)
		{
			DisableUi();
		}

		private void Event_DisableApply(object sender, System.EventArgs e)
		{
			w_applyButton.IsEnabled = false;
		}

		private void Event_RecalibrateButton_Click(object sender, RoutedEventArgs e)
		{
			// Only the X and Y axes are handed to the calibration window, each with the id, bit
			// count and current values of its AxisControl from the mediator.
			RecalibrationWindow recalibration = new RecalibrationWindow(Device);

			AxisControl ax =m_mediator.GetAxisControl(X_AXIS_HID_ID);
			recalibration.AddCalibrationAxis(new RecalibrationWindow.CalibrationAxis("X", ax.HidId, ax.BitCount, ax.CurrentValues));
			
			ax = m_mediator.GetAxisControl(Y_AXIS_HID_ID);
			recalibration.AddCalibrationAxis(new RecalibrationWindow.CalibrationAxis("Y", ax.HidId, ax.BitCount, ax.CurrentValues));

			recalibration.AxisCalibrated += Event_AxisCalibrated;
			recalibration.FontFamily = FontFamily;
			// ShowDialog blocks until the window closes, so the UI is disabled for exactly the
			// dialog's lifetime; afterwards Apply stays off until the mediator raises EnableApply.
			DisableUi();
			recalibration.ShowDialog();
			EnableUi();
			// The handler is attached only while the dialog is open, and each click builds a new
			// window.
			recalibration.AxisCalibrated -= Event_AxisCalibrated;

			// The analytics event is recorded on every close of the dialog, whether or not any
			// axis was calibrated.
			Zalvazo.Analytics.Instance.AddEvent(Zalvazo.AnalyticsEvent.NamedEvent.eventAxisCalibrationRhinoStick, null);
		}

		/// <summary>
		/// When the window reports an axis, that axis's stored values are overwritten with its
		/// current values so both sets agree, and its radio button's progress state is refreshed to
		/// match.
		/// </summary>
		void Event_AxisCalibrated(object sender, RecalibrationWindow.AxisCalibratedEventArgs e)
		{
			AxisControl ax = m_mediator.GetAxisControl(e.Axis.HidId);
			ax.StoredValues.CopyCurveValues(ax.CurrentValues);
			ax.UpdateProgressRadioButtonState();
		}
	}
}
