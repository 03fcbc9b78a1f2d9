using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// No analytics service runs here: each event is logged and kept in `sent`.
public class AnalyticsManager
{
	public static readonly List<string> sent = new List<string>();

	public static void CustomEvent(string eventName, Dictionary<string, object> data)
	{
		sent.Add(eventName);
		Debug.Log("Analytics: " + eventName + (data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value))));
	}
}
