/*
 * Flags are set once, by static constructors, from whether marker files exist in the current
 * directory; later changes to those files go unnoticed.
 */
using System.IO;

namespace TelreRex.Analytics.Core
{
	public static class DebugMode
	{
		public static bool IsActivated { get; }

		public static bool EventLog { get; }

		static DebugMode()
		{
			IsActivated = File.Exists("debug.mode");
			EventLog = File.Exists("event.mode");
		}
	}

	public static class TestingMode
	{
		public static bool IsActivated { get; }

		static TestingMode()
		{
			IsActivated = File.Exists("test.mode");
		}
	}
}
