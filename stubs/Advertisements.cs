// Stand-in for the ad service (UnityEngine.Advertisements): no ad is shown; every ad reports that it was
// watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Ad watched: " + placementId);
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
