using UnityEngine;

/// <summary>
/// Hands out network pickups made from their prefabs (Resources/Prefabs/TYPE); only the master can.
/// </summary>
public class PickupPool
{
	public static PickupPool Instance = new PickupPool();

	public WeaponPickup NewWeaponPickup()
	{
		return New<WeaponPickup>();
	}

	public ClothingPickup NewClothingPickup()
	{
		return New<ClothingPickup>();
	}

	public T New<T>() where T : WorldPickup
	{
		return PhotonNetwork.isMasterClient ? PhotonNetwork.InstantiateSceneObject("Prefabs/" + typeof(T).Name, Vector3.zero, Quaternion.identity, 0, null).GetComponent<T>() : null;
	}
}
