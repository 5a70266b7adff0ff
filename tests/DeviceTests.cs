/*
 * Checks X56RhinoDevice against simulated parts, each part named by the serial number at the end
 * of its link names. Helpers build HID and bulk link names, put together a stick from both
 * interfaces, and read a part's feature report through a new HidDevice. Assertions therefore check
 * what reached the part, not just what the device object holds, for pairing, group id, brightness,
 * broadcast and axis curves.
 */
using System;
using ProfileEditorForms;
using ProFlightCombat.Rhino.Devices;
using X_56_Rhino;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.Devices.WinUSB;

namespace X_56_Rhino.Tests
{
	/// <summary>
	/// Drives X56RhinoDevice as SettingsPage_RGB's device handlers do, over stand-in parts. Each
	/// test uses parts of its own serial number.
	/// </summary>
	public class DeviceTests
	{
		const UInt16 Vid = 0x0738;
		const UInt16 StickPid = 0x2221;

		/// <summary>
		/// The HID and bulk names share the serial suffix, which the tests expect to decide which
		/// interfaces belong together.
		/// </summary>
		static string Hid(string serial) { return "hid#vid_0738&pid_2221#" + serial; }

		static string Bulk(string serial) { return "usb#vid_0738&pid_2221#" + serial; }

		/// <summary>
		/// The page offers a HID interface to AddControl first, then to AddHidReport.
		/// </summary>
		static Boolean OfferHid(X56RhinoDevice device, string linkName)
		{
			HidDevice hid = new HidDevice(linkName);
			// The || makes AddHidReport run only when AddControl returns false.
			return device.AddControl(hid) || device.AddHidReport(hid);
		}

		static X56RhinoDevice CompleteStick(string serial)
		{
			X56RhinoDevice device = new X56RhinoDevice(Vid, StickPid);
			device.AddBulk(new DataBulkEndpointDevice(Bulk(serial)));
			OfferHid(device, Hid(serial));
			return device;
		}

		static byte[] PartReport(string serial, byte reportId, int length)
		{
			byte[] report = new byte[length];
			report[0] = reportId;
			// Fails the test unless the part holds a report with this id.
			Assert.True(new HidDevice(Hid(serial)).GetFeature(report));
			return report;
		}

		[Fact]
		public void InterfacesOfOnePartPairIntoOneDeviceAndSeparate()
		{
			Guid group = Guid.NewGuid();
			// 19 bytes = report id 4 at index 0, then the 16 GUID bytes copied from index 3.
			byte[] groupReport = new byte[19];
			groupReport[0] = 4;
			group.ToByteArray().CopyTo(groupReport, 3);
			new HidDevice(Hid("P1")).SetFeature(groupReport);

			X56RhinoDevice device = new X56RhinoDevice(Vid, StickPid);
			int groupChanges = 0;
			device.GroupIdChanged += (sender, e) => groupChanges++;
			Assert.True(device.AddBulk(new DataBulkEndpointDevice(Bulk("P1"))));
			Assert.False(device.IsComplete);
			Assert.True(OfferHid(device, Hid("P1")));
			Assert.True(device.IsComplete);
			Assert.Equal(group, device.GroupId);
			Assert.Equal(1, groupChanges);

			// Interfaces of another serial are expected to be refused by every add method.
			Assert.False(OfferHid(device, Hid("P2")));
			Assert.False(device.AddBulk(new DataBulkEndpointDevice(Bulk("P2"))));
			X56RhinoDevice other = new X56RhinoDevice(Vid, StickPid);
			other.AddBulk(new DataBulkEndpointDevice(Bulk("P2")));
			Assert.False(OfferHid(other, Hid("P1")));
			// The serial matches the bulk interface but the product id a221 differs from 2221, so
			// this is expected to be refused too.
			Assert.False(OfferHid(other, "hid#vid_0738&pid_a221#P2"));

			// Taking the HID report off leaves the bulk interface, so the device is incomplete but
			// not empty.
			Assert.True(device.RemoveHidReport(new Device(Hid("P1"))));
			Assert.False(device.IsComplete);
			Assert.False(device.IsEmpty);
			Assert.False(device.RemoveControl(new Device(Hid("P1"))));
			Assert.True(device.RemoveBulk(new Device(Bulk("P1"))));
			Assert.True(device.IsEmpty);
		}

		[Fact]
		public void BrightnessGoesToThePartAndIsReadBackByANewDevice()
		{
			X56RhinoDevice device = CompleteStick("L1");
			device.Brightness = 40;
			// Brightness is expected as the fourth byte, with 0 in the third byte; a broadcast
			// puts 1 there instead.
			Assert.Equal(new byte[] { 2, 9, 0, 40 }, PartReport("L1", 2, 4));
			Assert.Throws<ArgumentOutOfRangeException>(() => device.Brightness = 101);
			// The rejected 101 must leave the stored 40 unchanged.
			Assert.Equal(40, device.Brightness);

			X56RhinoDevice second = new X56RhinoDevice(Vid, StickPid);
			Object sender = null;
			second.BrightnessChanged += (s, e) => sender = s;
			// The new device is expected to read 40 from the part on arrival and raise
			// BrightnessChanged with itself as sender.
			OfferHid(second, Hid("L1"));
			Assert.Same(second, sender);
			Assert.Equal(40, second.Brightness);
		}

		[Fact]
		public void BrightnessWithoutControlSendsNothing()
		{
			X56RhinoDevice device = new X56RhinoDevice(Vid, StickPid);
			device.AddBulk(new DataBulkEndpointDevice(Bulk("L2")));
			device.Brightness = 30;
			device.BroadcastLedBrightness(30);
			// No report 2 on the part means nothing was sent without a HID interface.
			Assert.False(new HidDevice(Hid("L2")).GetFeature(new byte[] { 2, 0, 0, 0 }));
		}

		[Fact]
		public void BroadcastSendsTheAskedBrightnessToTheGroup()
		{
			X56RhinoDevice device = CompleteStick("B1");
			device.Brightness = 10;
			device.BroadcastLedBrightness(75);
			Assert.Equal(new byte[] { 2, 9, 1, 75 }, PartReport("B1", 2, 4));
			Assert.Throws<ArgumentOutOfRangeException>(() => device.BroadcastLedBrightness(101));
			Assert.Equal(new byte[] { 2, 9, 1, 75 }, PartReport("B1", 2, 4));
		}

		[Fact]
		public void AxisCurveIsReadBackForItsAxisOnly()
		{
			X56RhinoDevice device = CompleteStick("C1");
			device.WriteAxisCurve(new CurveValues(0x00010030, AxisResponseCurve.CurveType.Stick, 900, 800, 50, 480, -200));

			CurveValues xAxis = new CurveValues(0x00010030, AxisResponseCurve.CurveType.Throttle, 1000, 1000, 0, 500, 0);
			// A second device on C1 reads the curve, so the curve is stored in the part; the
			// Throttle type is overwritten, and HidId 0 is allowed because IsEqual skips it.
			CompleteStick("C1").ReadAxisCurve(xAxis);
			Assert.True(xAxis.IsEqual(new CurveValues(0, AxisResponseCurve.CurveType.Stick, 900, 800, 50, 480, -200)));

			CurveValues yAxis = new CurveValues(0x00010031, AxisResponseCurve.CurveType.Stick, 1000, 1000, 0, 500, 0);
			// Axis 0x31 was never written, so its values are expected back unchanged.
			device.ReadAxisCurve(yAxis);
			Assert.True(yAxis.IsEqual(new CurveValues(0, AxisResponseCurve.CurveType.Stick, 1000, 1000, 0, 500, 0)));
		}
	}
}
