using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text by id, from Resources/Strings.txt ("id=text" a line; {0}, {1}... take the
/// replacements). An unknown id shows as itself.
/// </summary>
public class Localizer
{
	static Dictionary<string, string> strings;

	/// <summary>
	/// upperCase gives the text in capitals, as the HUD's labels show it.
	/// </summary>
	public static string String(string key, bool upperCase = false, params string[] replacements)
	{
		if (strings == null)
		{
			strings = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("Strings").text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) strings[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r');
			}
		}
		string text;
		if (!strings.TryGetValue(key, out text)) text = key;
		text = string.Format(text, (object[])replacements);
		return upperCase ? text.ToUpperInvariant() : text;
	}
}
