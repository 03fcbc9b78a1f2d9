using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager
{
	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation) { throw new NotImplementedException(); }
	public static void DestroyPooled(GameObject go) { throw new NotImplementedException(); }
}
