// Stand-in for the maker's device library: a simulated bus of parts in memory, not real hardware.
// A part is vid + pid + serial; every interface opened on it shares its feature reports and axis values.
using System;
using System.Collections.Generic;
using Zalvazo.Devices.WinUSB;

namespace Zalvazo.Devices
{
	public class Device : IDisposable
	{
		public string LinkName { get; private set; }
		public UInt16 Vid { get; private set; }
		public UInt16 Pid { get; private set; }
		public string SerialNumber { get; private set; }

		/// <summary>
		/// Parses a link name such as hid#vid_0738&amp;pid_2221#serial.
		/// </summary>
		public Device(string linkName)
		{
			LinkName = linkName;
			Vid = ParseHex(linkName, "vid_");
			Pid = ParseHex(linkName, "pid_");
			SerialNumber = linkName.Substring(linkName.LastIndexOf('#') + 1);
		}

		static UInt16 ParseHex(string linkName, string key)
		{
			int index = linkName.IndexOf(key, StringComparison.OrdinalIgnoreCase) + key.Length;
			return Convert.ToUInt16(linkName.Substring(index, 4), 16);
		}

		internal PartState Part
		{
			get { return PartState.Of(Vid, Pid, SerialNumber); }
		}

		public virtual void Dispose()
		{
		}
	}

	internal class PartState
	{
		static readonly Dictionary<string, PartState> s_parts = new Dictionary<string, PartState>();
		public readonly Dictionary<byte, byte[]> Features = new Dictionary<byte, byte[]>();
		public readonly Dictionary<UInt32, Int32> Usages = new Dictionary<UInt32, Int32>();

		public static PartState Of(UInt16 vid, UInt16 pid, string serial)
		{
			lock (s_parts)
			{
				string key = vid + "&" + pid + "&" + serial;
				PartState part;
				if (!s_parts.TryGetValue(key, out part))
				{
					part = new PartState();
					s_parts[key] = part;
				}
				return part;
			}
		}
	}

	public class DeviceChangeEventArgs : EventArgs
	{
		public DeviceChangeEventArgs(Device device)
		{
			Device = device;
		}

		public Device Device { get; private set; }
	}

	/// <summary>
	/// Stands in for the system's device notifications on one interface class.
	/// </summary>
	public class DeviceList
	{
		static readonly Dictionary<Guid, List<string>> s_plugged = new Dictionary<Guid, List<string>>();
		static readonly List<DeviceList> s_listening = new List<DeviceList>();
		readonly Guid m_interfaceGuid;

		public event EventHandler<DeviceChangeEventArgs> OnDeviceAdded;
		public event EventHandler<DeviceChangeEventArgs> OnDeviceRemoved;

		static DeviceList()
		{
			string links = Environment.GetEnvironmentVariable("STUB_DEVICES") ?? "";
			foreach (string link in links.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Plug(link.StartsWith("usb#", StringComparison.OrdinalIgnoreCase) ? DataBulkEndpointDevice.InterfaceGuid : HidDevice.InterfaceGuid, link.Trim());
			}
		}

		public DeviceList(Guid interfaceGuid)
		{
			m_interfaceGuid = interfaceGuid;
		}

		public void EnumerateExistingDevices()
		{
			foreach (string link in Links(m_interfaceGuid).ToArray())
			{
				Raise(OnDeviceAdded, link);
			}
		}

		public void StartListen()
		{
			lock (s_listening)
			{
				s_listening.Add(this);
			}
		}

		public static void Plug(Guid interfaceGuid, string linkName)
		{
			Links(interfaceGuid).Add(linkName);
			foreach (DeviceList list in Listeners(interfaceGuid))
			{
				list.Raise(list.OnDeviceAdded, linkName);
			}
		}

		public static void Unplug(Guid interfaceGuid, string linkName)
		{
			if (Links(interfaceGuid).Remove(linkName))
			{
				foreach (DeviceList list in Listeners(interfaceGuid))
				{
					list.Raise(list.OnDeviceRemoved, linkName);
				}
			}
		}

		static List<string> Links(Guid interfaceGuid)
		{
			lock (s_plugged)
			{
				if (!s_plugged.ContainsKey(interfaceGuid))
				{
					s_plugged[interfaceGuid] = new List<string>();
				}
				return s_plugged[interfaceGuid];
			}
		}

		static List<DeviceList> Listeners(Guid interfaceGuid)
		{
			lock (s_listening)
			{
				return s_listening.FindAll(list => list.m_interfaceGuid == interfaceGuid);
			}
		}

		void Raise(EventHandler<DeviceChangeEventArgs> handler, string linkName)
		{
			if (handler != null)
			{
				handler(this, new DeviceChangeEventArgs(new Device(linkName)));
			}
		}
	}

	public class HidDevice : Device
	{
		/// <summary>
		/// The HID class interface GUID.
		/// </summary>
		public static readonly Guid InterfaceGuid = new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");

		public HidDevice(string linkName)
			: base(linkName)
		{
		}

		/// <summary>
		/// The part keeps a copy of the report under its report id (byte 0).
		/// </summary>
		public void SetFeature(byte[] report)
		{
			lock (Part)
			{
				Part.Features[report[0]] = (byte[])report.Clone();
			}
		}

		/// <summary>
		/// Fills the buffer from the kept report whose id is buffer[0]; false when the part has none.
		/// </summary>
		public Boolean GetFeature(byte[] buffer)
		{
			lock (Part)
			{
				byte[] report;
				if (!Part.Features.TryGetValue(buffer[0], out report))
				{
					return false;
				}
				Array.Copy(report, buffer, Math.Min(report.Length, buffer.Length));
				return true;
			}
		}

		public Int32 GetUsageValue(UInt32 hidId)
		{
			lock (Part)
			{
				Int32 value;
				Part.Usages.TryGetValue(hidId, out value);
				return value;
			}
		}

		/// <summary>
		/// Simulates the user moving an axis of the part.
		/// </summary>
		public void SetUsageValue(UInt32 hidId, Int32 value)
		{
			lock (Part)
			{
				Part.Usages[hidId] = value;
			}
		}
	}
}
