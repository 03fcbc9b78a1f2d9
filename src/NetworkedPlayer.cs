using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkedPlayer : Photon.MonoBehaviour
{
	public static NetworkedPlayer myPlayer;
	public static int myTeam;
	public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player) { throw new NotImplementedException(); }
	public static void SetObserver(NetworkedPlayer player) { throw new NotImplementedException(); }
	public bool hasSpawned;
	public WorldDinosaur currentDino;
	public bool IsAlive() { throw new NotImplementedException(); }
	public void RegisterClothingForComparison(ClothingPickup p) { throw new NotImplementedException(); }
	public void DeregisterClothingForComparison(ClothingPickup p) { throw new NotImplementedException(); }
	public void RegisterWeaponForComparison(WeaponPickup p) { throw new NotImplementedException(); }
	public void DeregisterWeaponForComparison(WeaponPickup p) { throw new NotImplementedException(); }
	public void TryGetAmmo(CratePickup crate) { throw new NotImplementedException(); }
	public void DoDinoDismount() { throw new NotImplementedException(); }
	public void SwitchToGun(Weapon.Type type) { throw new NotImplementedException(); }
}
