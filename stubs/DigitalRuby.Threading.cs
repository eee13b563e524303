// Stand-in for EZThread: runs the work on a background thread and its completion on the main
// thread, in the engine stand-in's next frame.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace DigitalRuby.Threading
{
	public static class EZThread
	{
		public static void ExecuteInBackground(Func<object> action, Action<object> completion)
		{
			Task.Run(() =>
			{
				object result = action();
				engine_loop.post(() => completion(result));
			});
		}
	}
}
