using UnityEngine;

/// <summary>
/// Shakes the camera for a while, then puts it back where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
	[SerializeField] private Transform target;
	float strength, endTime;
	bool shaking;
	Vector3 rest;

	public void Shake(float strength, float duration)
	{
		if (!shaking) rest = target.localPosition;
		shaking = true;
		this.strength = strength;
		endTime = Time.time + duration;
	}

	void Update()
	{
		if (!shaking) return;
		shaking = Time.time < endTime;
		target.localPosition = shaking ? rest + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0) : rest;
	}
}
