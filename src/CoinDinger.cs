using System;
using System.Collections;
using UnityEngine;

// A coin or gem that flies to the currency counter, then goes back to the pool.
public class CoinDinger : MonoBehaviour
{
	[SerializeField] private float flightTime = 0.5f;

	public void Go(Vector3 from, Vector3 to, Action onArrive)
	{
		StartCoroutine(Fly(from, to, onArrive));
	}

	IEnumerator Fly(Vector3 from, Vector3 to, Action onArrive)
	{
		for (float t = 0; t < flightTime; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(from, to, t / flightTime);
			yield return null;
		}
		transform.position = to;
		onArrive();
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
