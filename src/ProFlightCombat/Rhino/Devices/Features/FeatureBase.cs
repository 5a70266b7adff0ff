using System;

namespace ProFlightCombat.Rhino.Devices.Features
{
	/// <summary>
	/// One setting of a device, sent and read as the feature report whose id is its key in
	/// RhinoDevice.Features.
	/// </summary>
	public abstract class FeatureBase
	{
		/// <summary>
		/// Raised with the owning device as sender once RhinoDevice.Features holds this feature.
		/// </summary>
		public event EventHandler FeatureVariableChanged;

		internal byte FeatureId { get; set; }
		internal Object Owner { get; set; }

		public abstract Object GetValue();

		/// <summary>
		/// The value as report payload; setting it raises nothing.
		/// </summary>
		internal abstract byte[] Payload { get; set; }

		public byte[] GetCommand(byte reportType, byte functionId)
		{
			byte[] payload = Payload;
			byte[] command = new byte[FeatureIds.HEADER_LENGTH + payload.Length];
			command[0] = FeatureId;
			command[1] = reportType;
			command[2] = functionId;
			payload.CopyTo(command, FeatureIds.HEADER_LENGTH);
			return command;
		}

		internal void OnFeatureVariableChanged()
		{
			EventHandler handler = FeatureVariableChanged;
			if (handler != null)
			{
				handler(Owner ?? this, EventArgs.Empty);
			}
		}
	}
}
