using System;
using System.Collections.Generic;
using System.Windows;
using ProFlightCombat.Components;
using ProFlightCombat.Rhino.Devices;

namespace ProFlightCombat.Rhino
{
	/// <summary>
	/// Joins a screen's axis radios, its curve editor and the device: the checked radio's
	/// current values are shown in the editor, Apply writes the changed axes to the device and
	/// Undo brings back the stored values.
	/// </summary>
	public class ResponseCurveMediator
	{
		private readonly AxisResponseCurveControl m_curveEditor;
		private readonly List<AxisControl> m_axes = new List<AxisControl>();
		private AxisControl m_selectedAxis;
		private RhinoDevice m_device;

		public event EventHandler EnableUi;
		public event EventHandler DisableUi;
		public event EventHandler EnableApply;
		public event EventHandler DisableApply;

		public ResponseCurveMediator(AxisResponseCurveControl curveEditor)
		{
			m_curveEditor = curveEditor;
			m_curveEditor.ValuesChanged += Event_CurveEditor_ValuesChanged;
		}

		/// <summary>
		/// A device's curves are read into the stored and current values of every axis.
		/// </summary>
		public RhinoDevice Device
		{
			get { return m_device; }
			set
			{
				m_device = value;
				if (m_device == null)
				{
					Raise(DisableUi);
					return;
				}
				foreach (AxisControl axis in m_axes)
				{
					m_device.ReadAxisCurve(axis.StoredValues);
					axis.CurrentValues.CopyCurveValues(axis.StoredValues);
					axis.UpdateProgressRadioButtonState();
				}
				ShowSelectedAxis();
				Raise(EnableUi);
				Raise(DisableApply);
			}
		}

		public void AddAxis(int bitCount, ProgressRadioButton radio, ProfileEditorForms.CurveValues values, bool isSelected)
		{
			m_axes.Add(new AxisControl(bitCount, radio, values));
			radio.Checked += Event_Radio_Checked;
			if (isSelected)
			{
				radio.IsChecked = true;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException for an id that was never added.
		/// </summary>
		public AxisControl GetAxisControl(UInt32 hidId)
		{
			return m_axes.Find(axis => axis.HidId == hidId) ?? throw new InvalidOperationException("No axis with HID id " + hidId);
		}

		public void Apply()
		{
			foreach (AxisControl axis in m_axes)
			{
				if (axis.IsModified)
				{
					m_device.WriteAxisCurve(axis.CurrentValues);
					axis.StoredValues.CopyCurveValues(axis.CurrentValues);
					axis.UpdateProgressRadioButtonState();
				}
			}
			Raise(DisableApply);
		}

		public void Undo()
		{
			foreach (AxisControl axis in m_axes)
			{
				axis.CurrentValues.CopyCurveValues(axis.StoredValues);
				axis.UpdateProgressRadioButtonState();
			}
			ShowSelectedAxis();
			Raise(DisableApply);
		}

		private void ShowSelectedAxis()
		{
			if (m_selectedAxis != null)
			{
				m_curveEditor.Values = m_selectedAxis.CurrentValues;
			}
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void Event_Radio_Checked(object sender, RoutedEventArgs e)
		{
			m_selectedAxis = m_axes.Find(axis => axis.Radio == sender);
			ShowSelectedAxis();
		}

		/// <summary>
		/// The editor has already written the change into the selected axis's current values.
		/// </summary>
		private void Event_CurveEditor_ValuesChanged(object sender, EventArgs e)
		{
			m_selectedAxis.UpdateProgressRadioButtonState();
			Raise(m_axes.Exists(axis => axis.IsModified) ? EnableApply : DisableApply);
		}
	}
}
