// Stand-in for the maker's WinUSB library: the bulk interface of a simulated part (see Devices.cs).
using System;

namespace Zalvazo.Devices.WinUSB
{
	public class DataBulkEndpointDevice : Device
	{
		/// <summary>
		/// A fixed GUID of this stand-in's own for the bulk interface class.
		/// </summary>
		public static readonly Guid InterfaceGuid = new Guid("8b3c1f5e-27a4-4c62-9d0e-56a1b7c3e9f1");

		public DataBulkEndpointDevice(string linkName)
			: base(linkName)
		{
		}
	}
}
