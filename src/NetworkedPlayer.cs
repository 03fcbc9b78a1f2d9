using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in the match: what it carries (guns, clothing, ammo), the pickups near it that the HUD
/// compares, its life and its dinosaur. Only the local player (myPlayer) drives the HUD.
/// </summary>
public class NetworkedPlayer : Photon.MonoBehaviour
{
	public static NetworkedPlayer myPlayer;
	public static NetworkedPlayer observer;
	public static int myTeam = -1;
	// Ammo each gun type holds, by Weapon.Type (MELEE needs none). A backpack adds half again.
	static readonly int[] ammoCapacity = { 0, 90, 32, 20 };

	public bool hasSpawned;
	public bool isDead;
	public WorldDinosaur currentDino;
	public Weapon.Type currentGun;
	public Dictionary<Weapon.Type, Weapon.WeaponDescriptor> guns = new Dictionary<Weapon.Type, Weapon.WeaponDescriptor>();
	public Dictionary<Clothing.Type, Clothing.ClothingComboDescriptor> clothing = new Dictionary<Clothing.Type, Clothing.ClothingComboDescriptor>();
	public int[] ammo = new int[4];
	List<WeaponPickup> nearWeapons = new List<WeaponPickup>();
	List<ClothingPickup> nearClothing = new List<ClothingPickup>();

	public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player)
	{
		player = view.GetComponent<NetworkedPlayer>();
		return player != null;
	}

	/// <summary>
	/// The player the camera and HUD watch (the local one, or a spectated mate).
	/// </summary>
	public static void SetObserver(NetworkedPlayer player)
	{
		observer = player;
	}

	public bool IsAlive()
	{
		return hasSpawned && !isDead;
	}

	public void RegisterWeaponForComparison(WeaponPickup p)
	{
		if (!nearWeapons.Contains(p)) nearWeapons.Add(p);
		UIManager.Instance().SetWeaponComparison(p.GetGunType(), p);
	}

	public void DeregisterWeaponForComparison(WeaponPickup p)
	{
		nearWeapons.Remove(p);
		CompareWeapon(p.GetGunType());
	}

	public void RegisterClothingForComparison(ClothingPickup p)
	{
		if (!nearClothing.Contains(p)) nearClothing.Add(p);
		UIManager.Instance().SetClothingComparison(p.GetClothingType(), p);
	}

	public void DeregisterClothingForComparison(ClothingPickup p)
	{
		nearClothing.Remove(p);
		CompareClothing(p.GetClothingType());
	}

	// A slot compares with the latest pickup of its type still near, or with none.
	void CompareWeapon(Weapon.Type type)
	{
		UIManager.Instance().SetWeaponComparison(type, nearWeapons.FindLast(w => w != null && w.GetGunType() == type));
	}

	void CompareClothing(Clothing.Type type)
	{
		UIManager.Instance().SetClothingComparison(type, nearClothing.FindLast(c => c != null && c.GetClothingType() == type));
	}

	/// <summary>
	/// Asks the crate's master for each ammo type of a carried gun that is not full.
	/// </summary>
	public void TryGetAmmo(CratePickup crate)
	{
		for (var t = Weapon.Type.LIGHT; t <= Weapon.Type.HEAVY; t++)
		{
			if (guns.ContainsKey(t) && ammo[(int)t] < Capacity(t))
				crate.photonView.RPC("RequestAmmo", PhotonTargets.MasterClient, photonView.viewID, (int)t);
		}
	}

	int Bonus(Weapon.Type t)
	{
		return clothing.ContainsKey(Clothing.Type.BACKPACK) ? ammoCapacity[(int)t] / 2 : 0;
	}

	int Capacity(Weapon.Type t)
	{
		return ammoCapacity[(int)t] + Bonus(t);
	}

	void ShowAmmo(Weapon.Type t)
	{
		UIManager.Instance().UpdateAmmo(t, ammo[(int)t], ammoCapacity[(int)t], Bonus(t));
	}

	/// <summary>
	/// Ammo from a crate (pickupId -1); refused without its gun or when full.
	/// </summary>
	[PunRPC]
	public void GiveAmmo(int ammoType, int amount, Vector3 position, int pickupId)
	{
		var t = (Weapon.Type)ammoType;
		bool local = this == myPlayer;
		if (!guns.ContainsKey(t))
		{
			if (local) UIManager.Instance().DidDenyAmmoNoWeapon(t);
		}
		else if (ammo[ammoType] >= Capacity(t))
		{
			if (local) UIManager.Instance().DidDenyAmmo(t);
		}
		else
		{
			ammo[ammoType] = Mathf.Min(ammo[ammoType] + amount, Capacity(t));
			if (local)
			{
				ShowAmmo(t);
				UIManager.Instance().DidGetAmmo(t);
			}
		}
	}

	public void SwitchToGun(Weapon.Type type)
	{
		if (!guns.ContainsKey(type)) return;
		currentGun = type;
		if (this == myPlayer) UIManager.Instance().HighlightWeapon(type);
	}

	/// <summary>
	/// Keeps the gun and, for the local player, shows it and switches to it. isDefault: the json is
	/// Weapon.defaultDescriptor's (the starting gun); that object itself is kept, so no mission counts it.
	/// </summary>
	[PunRPC]
	public void EquipGunWithDescriptor(string json, bool isDefault)
	{
		var d = isDefault ? Weapon.defaultDescriptor : JsonUtility.FromJson<Weapon.WeaponDescriptor>(json);
		Weapon.WeaponDescriptor old;
		bool carrying = guns.TryGetValue(d.type, out old) && JsonUtility.ToJson(old) == JsonUtility.ToJson(d);
		guns[d.type] = d;
		if (this != myPlayer) return;
		UIManager.Instance().DidGetWeapon(d, carrying, true);
		ShowAmmo(d.type);
		nearWeapons.RemoveAll(w => w == null || w.photonView.viewID == d.worldCounterpartId);
		CompareWeapon(d.type);
	}

	[PunRPC]
	public void EquipClothingWithDescriptor(string json)
	{
		var d = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(json);
		clothing[d.type] = d;
		if (this != myPlayer) return;
		UIManager.Instance().DidGetClothing(d);
		nearClothing.RemoveAll(c => c == null || c.photonView.viewID == d.worldCounterpartId);
		CompareClothing(d.type);
	}

	[PunRPC]
	public void Die(Vector3 direction, float force)
	{
		isDead = true;
		if (currentDino != null) DoDinoDismount();
	}

	/// <summary>
	/// Dismounting is local: the rider steps off beside the dinosaur.
	/// </summary>
	public void DoDinoDismount()
	{
		transform.SetParent(currentDino.transform.parent);
		currentDino.rider = null;
		currentDino = null;
		if (this == myPlayer) UIManager.Instance().SetDinoPrompt(null);
	}
}
