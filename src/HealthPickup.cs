using UnityEngine;

/// <summary>
/// Health packs lying in the world.
/// </summary>
public class HealthPickup : MonoBehaviour
{
	public int count = 1;
}
