using UnityEngine;

/// <summary>
/// The aiming laser of a gun model; turned off on pickups and in the HUD slots.
/// </summary>
public class LaserPointer : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
