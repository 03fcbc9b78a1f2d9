using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses objects instead of instantiating them anew: returned ones wait inactive, by prefab name.
/// </summary>
public static class ObjectPoolManager
{
	static readonly Dictionary<string, Stack<GameObject>> idle = new Dictionary<string, Stack<GameObject>>();

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject go = null;
		if (idle.TryGetValue(prefab.name, out Stack<GameObject> waiting))
			while (go == null && waiting.Count > 0) go = waiting.Pop(); // destroyed ones are dropped
		if (go == null) go = Object.Instantiate(prefab, position, rotation);
		else
		{
			go.transform.position = position;
			go.transform.rotation = rotation;
		}
		go.SetActive(true);
		return go;
	}

	public static void DestroyPooled(GameObject go)
	{
		go.SetActive(false);
		go.transform.SetParent(null);
		if (!idle.TryGetValue(go.name, out Stack<GameObject> waiting)) idle[go.name] = waiting = new Stack<GameObject>();
		waiting.Push(go);
	}
}
