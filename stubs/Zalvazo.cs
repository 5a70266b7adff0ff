// Stand-in for the maker's helper library: threading, command line and analytics.
// The analytics service is not rebuilt: events go to Trace.
using System;
using System.Diagnostics;
using System.Windows.Threading;

namespace Zalvazo
{
	public static class STCommandLineArgs
	{
		/// <summary>
		/// The GUID after -group on the command line; Guid.Empty when absent or not a GUID.
		/// </summary>
		public static Guid GroupId
		{
			get
			{
				string[] args = Environment.GetCommandLineArgs();
				int index = Array.IndexOf(args, "-group");
				Guid groupId;
				if (index < 0 || index + 1 >= args.Length || !Guid.TryParse(args[index + 1], out groupId))
				{
					return Guid.Empty;
				}
				return groupId;
			}
		}
	}

	public class AnalyticsEvent
	{
		public enum NamedEvent
		{
			eventAxisCalibrationRhinoStick
		}
	}

	public class Analytics
	{
		public static readonly Analytics Instance = new Analytics();

		public void AddEvent(AnalyticsEvent.NamedEvent namedEvent, Object data)
		{
			Trace.WriteLine("Analytics: " + namedEvent);
		}
	}
}

namespace Zalvazo.Helpers
{
	/// <summary>
	/// Runs delegates on the Dispatcher of the thread that created this object.
	/// </summary>
	public class Threading
	{
		public delegate void ThreadSafeDelegateNoArgs();
		public delegate void ThreadSafeDelegate(Object[] args);

		readonly Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;

		public void MakeThreadSafe(ThreadSafeDelegateNoArgs method)
		{
			MakeThreadSafe(args => method(), null);
		}

		public void MakeThreadSafe(ThreadSafeDelegate method, Object[] args)
		{
			if (m_dispatcher.CheckAccess())
			{
				method(args);
			}
			else
			{
				m_dispatcher.BeginInvoke(new Action(() => method(args)));
			}
		}
	}
}
