using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play area of the match (its position is the middle); the pickups set up in it register here.
/// </summary>
public class Arena : MonoBehaviour
{
	static Arena current;
	public readonly List<WeaponPickup> gunPickups = new List<WeaponPickup>();
	public readonly List<WeaponPickup> defaultGunPickups = new List<WeaponPickup>();
	public readonly List<ClothingPickup> clothingPickups = new List<ClothingPickup>();
	public readonly List<CratePickup> cratePickups = new List<CratePickup>();

	public static Arena Current()
	{
		return current;
	}

	void Awake()
	{
		current = this;
	}

	public void RegisterGunPickup(WeaponPickup p)
	{
		Add(gunPickups, p);
	}

	public void RegisterDefaultGunPickup(WeaponPickup p)
	{
		Add(defaultGunPickups, p);
	}

	public void RegisterClothingPickup(ClothingPickup p)
	{
		Add(clothingPickups, p);
	}

	public void RegisterCratePickup(CratePickup p)
	{
		Add(cratePickups, p);
	}

	static void Add<T>(List<T> list, T p)
	{
		if (!list.Contains(p)) list.Add(p);
	}
}
