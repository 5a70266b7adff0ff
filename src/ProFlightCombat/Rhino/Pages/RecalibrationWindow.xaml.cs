/*
 * Lists axes and, when Calibrate is clicked, reads each axis's present raw position from the
 * device's HID report interface. It stores that position as the axis centre, scaled to 0 to 1000,
 * writes the axis's whole curve to the part and shows the new centre beside the axis name. Axes
 * must come through AddCalibrationAxis, which creates the labels the button handler writes to.
 * AxisCalibrated reports each axis in turn, in the order the axes were added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ProfileEditorForms;
using ProFlightCombat.Rhino.Devices;

namespace ProFlightCombat.Rhino.Pages
{
    /// <summary>
    /// Takes the position each listed axis reports now as its centre and writes the axis's curve
    /// to the part.
    /// </summary>
    public partial class RecalibrationWindow : Window
    {
        public class CalibrationAxis
        {
            public CalibrationAxis(string name, UInt32 hidId, Int32 bitCount, CurveValues values)
            {
                Name = name;
                HidId = hidId;
                BitCount = bitCount;
                Values = values;
            }

            public string Name { get; private set; }
            public UInt32 HidId { get; private set; }
            public Int32 BitCount { get; private set; }
            public CurveValues Values { get; private set; }
            internal Label Label { get; set; }
        }

        public class AxisCalibratedEventArgs : EventArgs
        {
            public AxisCalibratedEventArgs(CalibrationAxis axis)
            {
                Axis = axis;
            }

            public CalibrationAxis Axis { get; private set; }
        }

        readonly RhinoDevice m_device;
        readonly List<CalibrationAxis> m_axes = new List<CalibrationAxis>();

        public event EventHandler<AxisCalibratedEventArgs> AxisCalibrated;

        public RecalibrationWindow(RhinoDevice device)
        {
            InitializeComponent();
            m_device = device;
            Title = Localize.CalibrateAxes;
            w_backButton.Content = Localize.Back.ToUpper();
            w_calibrateButton.Content = Localize.CalibrateAxes.ToUpper();
        }

        public void AddCalibrationAxis(CalibrationAxis axis)
        {
            axis.Label = new Label() { Content = axis.Name };
            w_axisStack.Children.Add(axis.Label);
            m_axes.Add(axis);
        }

        void Event_CalibrateButton_Click( Object sender, RoutedEventArgs e )
        {
            foreach (CalibrationAxis axis in m_axes)
            {
                // The centre is per mille of the axis range.
                Int32 range = (1 << axis.BitCount) - 1;
                // With a BitCount of 16 the range is 65535, and a raw value of 32768 gives
                // 32768000 / 65535 = 500 after integer division, the middle. A BitCount of 0 makes
                // the range 0, and the division throws.
                axis.Values.Centre = m_device.HidReport.GetUsageValue(axis.HidId) * 1000 / range;
                // All curve fields are sent, not just the centre. When the device has no control
                // interface nothing is sent, but the label and event below still update.
                m_device.WriteAxisCurve(axis.Values);
                axis.Label.Content = axis.Name + "  " + axis.Values.Centre;
                if (AxisCalibrated != null)
                {
                    AxisCalibrated(this, new AxisCalibratedEventArgs(axis));
                }
            }
        }

        void Event_BackButton_Click( Object sender, RoutedEventArgs e )
        {
            // Closing writes nothing back, because each centre was already sent when Calibrate was
            // clicked.
            Close();
        }
    }
}
