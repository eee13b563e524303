// Stand-in for the Facebook SDK for Unity: Init succeeds at once, and app events are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void ActivateApp()
		{
			Console.WriteLine("FB ActivateApp");
		}

		public static void LogAppEvent(string logEvent, float valueToSum, Dictionary<string, object> parameters)
		{
			Console.WriteLine("FB LogAppEvent " + logEvent + " " + valueToSum + " " + string.Join(" ", parameters.Select(entry => entry.Key + "=" + entry.Value)));
		}
	}
}
