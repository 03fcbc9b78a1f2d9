using System;
using System.Collections;
using UnityEngine;

public class Util
{
	/// <summary>
	/// Picks one of the choices, each with a chance in proportion to its weight.
	/// </summary>
	public static T WeightedChoice<T>(float[] weights, T[] choices)
	{
		float total = 0;
		foreach (float w in weights)
		{
			total += w;
		}
		float pick = UnityEngine.Random.Range(0f, total);
		for (int i = 0; i < choices.Length - 1; ++i)
		{
			if (pick < weights[i])
			{
				return choices[i];
			}
			pick -= weights[i];
		}
		return choices[choices.Length - 1];
	}

	/// <summary>
	/// A wait of a random length between the two bounds, in either order.
	/// </summary>
	public static object WaitForSeconds(float min, float max)
	{
		return new WaitForSeconds(UnityEngine.Random.Range(min, max));
	}

	const float wwwTimeout = 10f;

	/// <summary>
	/// Waits for the download; success when it finished without an error, failure on an error or after the time-out.
	/// </summary>
	public static IEnumerator WWWTimeout(WWW www, Action onSuccess, Action onFailure)
	{
		float giveUpTime = Time.time + wwwTimeout;
		while (!www.isDone && Time.time < giveUpTime)
		{
			yield return null;
		}
		if (www.isDone && string.IsNullOrEmpty(www.error))
		{
			onSuccess();
		}
		else
		{
			onFailure();
		}
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogFormat(string format, params object[] args)
	{
		Debug.LogFormat(format, args);
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
