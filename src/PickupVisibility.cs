using UnityEngine;

/// <summary>
/// Tells its pickup when an enabled camera first has it in view (as OnBecameVisible would), so that the
/// pickup builds its visual only then. The pickup turns this object off once the visual is built.
/// </summary>
public class PickupVisibility : MonoBehaviour
{
	void Update()
	{
		foreach (Camera cam in FindObjectsOfType<Camera>())
		{
			if (cam.enabled && InView(cam.cullingMatrix, transform.position))
			{
				GetComponentInParent<WorldPickup>().BecameVisible();
				return;
			}
		}
	}

	static bool InView(Matrix4x4 m, Vector3 p)
	{
		float w = m[3, 0] * p.x + m[3, 1] * p.y + m[3, 2] * p.z + m[3, 3];
		for (int i = 0; i < 3; i++)
		{
			float c = m[i, 0] * p.x + m[i, 1] * p.y + m[i, 2] * p.z + m[i, 3];
			if (c < -w || c > w) return false;
		}
		return w > 0;
	}
}
