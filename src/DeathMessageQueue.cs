using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The kill feed: the latest deaths, one a line, each shown for a few seconds.
/// </summary>
public class DeathMessageQueue : MonoBehaviour
{
	[SerializeField] private Text text;
	const int maxLines = 4;
	const float showFor = 4f;
	List<string> lines = new List<string>();

	public void Enqueue(string killerName, string killeeName)
	{
		Add(killerName + " killed " + killeeName);
	}

	public void EnqueueBoundsDeath(string playerName)
	{
		Add(playerName + " was caught outside the zone");
	}

	void Add(string line)
	{
		lines.Add(line);
		if (lines.Count > maxLines) lines.RemoveAt(0);
		text.text = string.Join("\n", lines);
		StartCoroutine(Expire(line));
	}

	IEnumerator Expire(string line)
	{
		yield return new WaitForSeconds(showFor);
		lines.Remove(line);
		text.text = string.Join("\n", lines);
	}
}
