/*
 * Edits response curves for the throttle's eight axes: two throttles, four rotaries and a stick
 * X/Y pair. It follows the same pattern as the stick page. The constructor wraps w_curveEditor in
 * a ResponseCurveMediator, registers every axis, and subscribes four handlers that enable or
 * disable the control grid and the Undo and Apply buttons. Device is read and written through the
 * mediator. There is no recalibration here, so EnableUi and DisableUi touch only the grid, Undo
 * and Apply. Back raises the bubbling BackClicked event, while Apply and Undo go to the mediator.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ProFlightCombat;
using ProFlightCombat.Rhino;
using ProFlightCombat.Rhino.Devices;
using Zalvazo.WPF_ControlLib;

using ProfileEditorForms;

namespace X_56_Rhino
{

	public partial class ThrottleSettings : UserControl
	{
		/// <summary>
		/// This RoutedEvent is registered with this type as its owner, so it is a separate event
		/// object from the stick page's BackClicked despite the shared name.
		/// </summary>
		public static readonly RoutedEvent BackClickedEvent = EventManager.RegisterRoutedEvent("BackClicked",RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ThrottleSettings));
		/// <summary>
		/// The same args instance is raised on every Back click.
		/// </summary>
		private RoutedEventArgs m_backButtonEventArgs = new RoutedEventArgs(BackClickedEvent);

		private ResponseCurveMediator m_mediator;

		public event RoutedEventHandler BackClicked
		{
			add { AddHandler(BackClickedEvent, value); }
			remove{ RemoveHandler(BackClickedEvent,value); }
		}

		public RhinoDevice Device
		{
			get{return m_mediator.Device;}
			set{m_mediator.Device = value;}
		}

		public ThrottleSettings()
		{
			InitializeComponent();
			m_mediator =new ResponseCurveMediator(w_curveEditor);
			m_mediator.DisableApply += new EventHandler(Event_DisableApply);
			m_mediator.DisableUi += new EventHandler(Event_DisableUi);
			m_mediator.EnableApply += new EventHandler(Event_EnableApply);
			m_mediator.EnableUi += new EventHandler(Event_EnableUi);
			// The page starts disabled; the mediator's EnableUi event is the only path here that
			// turns the grid and Undo back on.
			DisableUi();
			InitializeAxis();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			w_throttle1Radio.ApplyTemplate();
			// The radio's template is built before checking it, so Throttle 1 is the selected axis
			// once this control's template is applied.
			w_throttle1Radio.IsChecked =true;
		}

		public void ApplyLocalizationStrings()
		{
			w_title.Content = Localize.Throttle.ToUpper()+" //";
			w_axisModificationLabel.Content = Localize.AxisModification.ToUpper() + " //";

			// Each label is joined before ToUpper, so the number or axis letter is part of the
			// upper-cased text.
			w_throttle1Radio.Text = (Localize.Throttle + " 1").ToUpper();
			w_throttle2Radio.Text = (Localize.Throttle + " 2").ToUpper();
			w_rotary1Radio.Text = (Localize.Rotary + " 1").ToUpper();
			w_rotary2Radio.Text = (Localize.Rotary + " 2").ToUpper();
			w_rotary3Radio.Text = (Localize.Rotary + " 3").ToUpper();
			w_rotary4Radio.Text = (Localize.Rotary + " 4").ToUpper();
			w_stickXRadio.Text = (Localize.Stick + " X").ToUpper();
			w_stickYRadio.Text = (Localize.Stick + " Y").ToUpper();
			w_backButton.Content= Localize.Back.ToUpper();
			w_undoButton.Content = Localize.Undo.ToUpper();
			w_applyButton.Content = Localize.Apply.ToUpper();
			w_curveEditor.ApplyLocalizationStrings();
		}

		private void InitializeAxis()
		{
			// throttle settings
			CurveValues values = new CurveValues(0x00010030, AxisResponseCurve.CurveType.Throttle, 1000, 1000, 0, 500, 0);
			// The same CurveValues instance is reused with only HidId changed, so all eight axes
			// share the throttle curve numbers; the throttles pass 10 as the first AddAxis
			// argument and the rest pass 8.
			m_mediator.AddAxis(10, w_throttle1Radio, values, false);

			values.HidId = 0x00010031;
			m_mediator.AddAxis(10, w_throttle2Radio, values, false);

			// Init rotary dials
			values.HidId = 0x00010032;
			m_mediator.AddAxis(8, w_rotary1Radio, values, false);

			values.HidId = 0x00010035;
			m_mediator.AddAxis(8, w_rotary2Radio, values, false);

			values.HidId = 0x00010037;
			m_mediator.AddAxis(8, w_rotary3Radio, values, false);

			values.HidId = 0x00010036;
			m_mediator.AddAxis(8, w_rotary4Radio, values, false);

			values.HidId = 0x00010033;
			m_mediator.AddAxis(8, w_stickXRadio, values, false);

			values.HidId = 0x00010034;
			m_mediator.AddAxis(8, w_stickYRadio, values, false);
		}

		/// <summary>
		/// Apply is not re-enabled here, unlike in DisableUi, which turns it off; only the
		/// mediator's EnableApply event turns it on.
		/// </summary>
		private void EnableUi()
		{
			w_controlGrid.IsEnabled = true;
			w_undoButton.IsEnabled = true;
		}

		private void DisableUi()
		{
			w_controlGrid.IsEnabled = false;
			w_undoButton.IsEnabled = false;
			w_applyButton.IsEnabled = false;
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
	}
}
