using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using Zalvazo.Devices;
using Zalvazo.Devices.WinUSB;
using ProfileEditorForms;
using ProFlightCombat.Rhino.Devices.Features;

namespace ProFlightCombat.Rhino.Devices
{
	/// <summary>
	/// One physical part, paired from its interfaces: the HID control, the HID report and the
	/// WinUSB bulk interface. All of them must share the part's vid, pid and serial number.
	/// </summary>
	public class RhinoDevice : IDisposable
	{
		private const int AXIS_CURVE_REPORT_LENGTH = FeatureIds.HEADER_LENGTH + 11;

		private readonly UInt16 m_vid;
		private readonly UInt16 m_pid;
		private Dictionary<byte, FeatureBase> m_features = new Dictionary<byte, FeatureBase>();

		public event EventHandler GroupIdChanged;

		public HidDevice Control { get; private set; }
		public HidDevice HidReport { get; private set; }
		public DataBulkEndpointDevice Bulk { get; private set; }
		public Guid GroupId { get; private set; }

		public Boolean IsComplete
		{
			get { return Control != null && HidReport != null && Bulk != null; }
		}

		public Boolean IsEmpty
		{
			get { return Control == null && HidReport == null && Bulk == null; }
		}

		/// <summary>
		/// Setting this ties each feature to its key as report id and to this device as the
		/// sender of its events.
		/// </summary>
		public Dictionary<byte, FeatureBase> Features
		{
			get { return m_features; }
			set
			{
				m_features = value;
				foreach (KeyValuePair<byte, FeatureBase> feature in m_features)
				{
					feature.Value.FeatureId = feature.Key;
					feature.Value.Owner = this;
				}
			}
		}

		public RhinoDevice(UInt16 vid, UInt16 pid)
		{
			m_vid = vid;
			m_pid = pid;
		}

		/// <summary>
		/// A HID interface serves as both control and report, so the report slot is filled too
		/// when it is free. Taking the control reads the group id and the features from the part.
		/// </summary>
		public Boolean AddControl(HidDevice device)
		{
			if (Control != null || !IsSamePart(device))
			{
				return false;
			}
			Control = device;
			if (HidReport == null)
			{
				HidReport = device;
			}
			ReadFromPart();
			return true;
		}

		public Boolean AddHidReport(HidDevice device)
		{
			if (HidReport != null || !IsSamePart(device))
			{
				return false;
			}
			HidReport = device;
			return true;
		}

		public Boolean AddBulk(DataBulkEndpointDevice device)
		{
			if (Bulk != null || !IsSamePart(device))
			{
				return false;
			}
			Bulk = device;
			return true;
		}

		public Boolean RemoveControl(Device device)
		{
			return Release(device);
		}

		public Boolean RemoveHidReport(Device device)
		{
			return Release(device);
		}

		public Boolean RemoveBulk(Device device)
		{
			return Release(device);
		}

		public void WriteAxisCurve(CurveValues values)
		{
			if (Control == null)
			{
				return;
			}
			byte[] report = new byte[AXIS_CURVE_REPORT_LENGTH];
			report[0] = (byte)values.HidId;
			report[1] = FeatureIds.REQUEST_SET;
			report[FeatureIds.HEADER_LENGTH] = (byte)values.CurveType;
			Int32[] curve = { values.UpperSaturation, values.LowerSaturation, values.Deadzone, values.Centre, values.Curvature };
			for (int i = 0; i < curve.Length; i++)
			{
				BinaryPrimitives.WriteInt16LittleEndian(new Span<byte>(report, FeatureIds.HEADER_LENGTH + 1 + 2 * i, 2), (Int16)curve[i]);
			}
			Control.SetFeature(report);
		}

		/// <summary>
		/// The values stay as they are when the part does not answer.
		/// </summary>
		public void ReadAxisCurve(CurveValues values)
		{
			byte[] report = new byte[AXIS_CURVE_REPORT_LENGTH];
			if (!ReadFeature((byte)values.HidId, report))
			{
				return;
			}
			values.CurveType = (AxisResponseCurve.CurveType)report[FeatureIds.HEADER_LENGTH];
			values.UpperSaturation = ReadInt16(report, 0);
			values.LowerSaturation = ReadInt16(report, 1);
			values.Deadzone = ReadInt16(report, 2);
			values.Centre = ReadInt16(report, 3);
			values.Curvature = ReadInt16(report, 4);
		}

		public void Dispose()
		{
			Release(Control);
			Release(HidReport);
			Release(Bulk);
		}

		private static Int16 ReadInt16(byte[] report, int index)
		{
			return BinaryPrimitives.ReadInt16LittleEndian(new ReadOnlySpan<byte>(report, FeatureIds.HEADER_LENGTH + 1 + 2 * index, 2));
		}

		private Boolean IsSamePart(Device device)
		{
			Device held = Control ?? HidReport ?? (Device)Bulk;
			return device.Vid == m_vid && device.Pid == m_pid && (held == null || held.SerialNumber == device.SerialNumber);
		}

		private Boolean ReadFeature(byte reportId, byte[] report)
		{
			report[0] = reportId;
			report[1] = FeatureIds.REQUEST_GET;
			return Control != null && Control.GetFeature(report);
		}

		private void ReadFromPart()
		{
			byte[] group = new byte[FeatureIds.HEADER_LENGTH + 16];
			if (ReadFeature(FeatureIds.GROUP_ID, group))
			{
				Guid groupId = new Guid(new ReadOnlySpan<byte>(group, FeatureIds.HEADER_LENGTH, 16));
				if (groupId != GroupId)
				{
					GroupId = groupId;
					if (GroupIdChanged != null)
					{
						GroupIdChanged(this, EventArgs.Empty);
					}
				}
			}

			foreach (FeatureBase feature in m_features.Values)
			{
				byte[] report = new byte[FeatureIds.HEADER_LENGTH + feature.Payload.Length];
				if (ReadFeature(feature.FeatureId, report))
				{
					feature.Payload = report.AsSpan(FeatureIds.HEADER_LENGTH).ToArray();
					feature.OnFeatureVariableChanged();
				}
			}
		}

		/// <summary>
		/// Releases the interface, by link name, from every slot that holds it.
		/// </summary>
		private Boolean Release(Device device)
		{
			Device released = null;
			if (device == null)
			{
				return false;
			}
			if (Control != null && Control.LinkName == device.LinkName)
			{
				released = Control;
				Control = null;
			}
			if (HidReport != null && HidReport.LinkName == device.LinkName)
			{
				released = HidReport;
				HidReport = null;
			}
			if (Bulk != null && Bulk.LinkName == device.LinkName)
			{
				released = Bulk;
				Bulk = null;
			}
			if (released != null)
			{
				released.Dispose();
			}
			return released != null;
		}
	}
}
