// Stand-in for Unity Ads (an ad service): there is no ad to watch here, so Show reports Failed
// before Initialize and Finished after it.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool initialized = false;

		public static void Initialize(string gameId)
		{
			initialized = true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if(showOptions.resultCallback != null)
			{
				showOptions.resultCallback(initialized ? ShowResult.Finished : ShowResult.Failed);
			}
		}
	}
}
