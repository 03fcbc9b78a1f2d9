using System.Collections.Generic;
using UnityEngine;

// No analytics service runs here: each event is logged and kept in `sent`.
public class AnalyticsManager
{
	public static readonly List<string> sent = new List<string>();

	public static void CustomEvent(string eventName, Dictionary<string, object> data)
	{
		sent.Add(eventName);
		string line = "Analytics: " + eventName;
		if (data != null)
		{
			var pairs = new List<string>();
			foreach (var p in data)
			{
				pairs.Add(p.Key + "=" + p.Value);
			}
			line += " " + string.Join(", ", pairs);
		}
		Debug.Log(line);
	}
}
