using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A crate that contains pickups.
/// </summary>
public class CratePickup : WorldPickup {
	[HideInInspector]
	public bool lightAmmo = false;
	[HideInInspector]
	public bool mediumAmmo = false;
	[HideInInspector]
	public bool heavyAmmo = false;
	/// <summary>
	/// Amount granted per request. Each type can be taken only once, because RequestAmmo clears its
	/// flag after granting.
	/// </summary>
	const int lightAmmoDrop = 18;
	const int mediumAmmoDrop = 8;
	const int heavyAmmoDrop = 5;

	/// <summary>
	/// The contents of this crate.
	/// </summary>
	[HideInInspector]
	public List<WorldPickup> contents = new List<WorldPickup>();

	/// <summary>
	/// Only the master client spawns crates; other clients get null. The crate starts 10 units
	/// below the origin and hidden until Drop places it.
	/// </summary>
	public static CratePickup Create() {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		CratePickup pickup = PhotonNetwork.InstantiateSceneObject("Prefabs/CratePickup", Vector3.down * 10f, Quaternion.identity, 0, new object[0]).GetComponent<CratePickup>();
		if (pickup != null) {
			pickup.isHidden = true;
		}
		return pickup;
	}

	private void Start() {
		isSetUp = true;
		Arena.Current().RegisterCratePickup(this);
		MeshRenderer[] allRenderers = GetComponentsInChildren<MeshRenderer>();
		for (int renderIndx = 0; renderIndx < allRenderers.Length; ++renderIndx) {
			allRenderers[renderIndx].sharedMaterial = PrefabFactory.Instance.ItemMaterial(allRenderers[renderIndx].sharedMaterial);
		}

		DisableShadows();
		MaximizeBoundsForAR();
	}

	// Sync all the contents that the crate has with the new player that joined, so that they can get all the stuff that has already spawned
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		// Only the owning client replays the contents to the newcomer. AddPickup skips duplicates,
		// so a repeated entry is harmless.
		if (photonView.isMine) {
			foreach (WorldPickup pickup in contents) {
				photonView.RPC("AddPickup", newPlayer, pickup.photonView.viewID);
			}
		}
	}

	/// <summary>
	/// Sets the ammo types that the crate contains.
	/// </summary>
	[PunRPC]
	protected void SetAmmo(bool light, bool medium, bool heavy) {
		lightAmmo = light;
		mediumAmmo = medium;
		heavyAmmo = heavy;
	}

	/// <summary>
	/// Called by a player requesting some ammo.
	/// </summary>
	[PunRPC]
	protected void RequestAmmo(int recipientId, Weapon.Type ammoType) {
		// Only the master checks and clears the ammo flags, so every grant is decided in one
		// place.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		PhotonView recipient = PhotonView.Find(recipientId);
		if (recipient == null) {
			return;
		}

		switch (ammoType) {
		case Weapon.Type.LIGHT:
			if (lightAmmo) {
				recipient.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, lightAmmoDrop, transform.position, -1);
				// Broadcast the cleared flag so every client sees this ammo type as used up.
				photonView.RPC("SetAmmo", PhotonTargets.All, false, mediumAmmo, heavyAmmo);
			}
			break;
		case Weapon.Type.MEDIUM:
			if (mediumAmmo) {
				recipient.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, mediumAmmoDrop, transform.position, -1);
				photonView.RPC("SetAmmo", PhotonTargets.All, lightAmmo, false, heavyAmmo);
			}
			break;
		case Weapon.Type.HEAVY:
			if (heavyAmmo) {
				recipient.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, heavyAmmoDrop, transform.position, -1);
				photonView.RPC("SetAmmo", PhotonTargets.All, lightAmmo, mediumAmmo, false);
			}
			break;
		}
	}

	/// <summary>
	/// Called by the host to tell everyone to add the specified pickup
	/// </summary>
	[PunRPC]
	public void AddPickup(int photonViewId) {
		PhotonView photonPickup = PhotonView.Find(photonViewId);
		if (photonPickup != null) {
			WorldPickup wp = photonPickup.GetComponent<WorldPickup>();
			// The Contains check keeps contents free of duplicates when the same ID arrives more
			// than once.
			if (wp != null && !contents.Contains(wp)) {
				contents.Add(wp);

				// do this here, since this will happen on all clients 
				// but the host has already done this because the host spawns the object
				wp.crateId = photonView.viewID;
			}
		}
	}

	[PunRPC]
	public void RemovePickup(int photonViewId) {
		PhotonView photonPickup = PhotonView.Find(photonViewId);
		if (photonPickup != null) {
			WorldPickup wp = photonPickup.GetComponent<WorldPickup>();
			if (wp != null && contents.Contains(wp)) {
				// Deregister before removing, so the local player stops tracking a pickup that is
				// leaving the crate.
				wp.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
				contents.Remove(wp);
			}
		}
	}

	public override void RegisterWithPlayer(NetworkedPlayer player) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			// Ammo is handled by TryGetAmmo. Ammo pickups are skipped below so they are not
			// offered to the player a second time.
			player.TryGetAmmo(this);
			foreach (WorldPickup pickup in contents) {
				if (!(pickup is AmmoPickup)) {
					pickup.RegisterWithPlayer(player);
				}
			}
		}
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			foreach (WorldPickup pickup in contents) {
				if (!(pickup is AmmoPickup)) {
					pickup.DeregisterWithPlayer(player);
				}
			}
		}
	}

	public bool HasGun() {
		foreach ( WorldPickup p in contents ) {
			// Melee weapons and weapons without a descriptor do not count as guns.
			if ( p is WeaponPickup && ( (WeaponPickup)p ).gunDescriptor != null && ( (WeaponPickup)p ).gunDescriptor.type != Weapon.Type.MELEE ) {
				return true;
			}
		}

		return false;
	}

	public void Hide() {
		if (PhotonNetwork.isMasterClient) {
			isHidden = true;
		}
	}

	public override void Drop(Vector3 position, Quaternion orientation, bool isHidden = false) {
		base.Drop(position, orientation, isHidden);
		// Only the master drops the contents, and only when the drop is visible. Only ammo pickups
		// fall out; the other pickups stay in the crate.
		if (!PhotonNetwork.isMasterClient || isHidden) {
			return;
		}

		foreach (WorldPickup pickup in contents) {
			if (!(pickup is AmmoPickup)) {
				continue;
			}
			pickup.Drop(position, orientation);
		}
	}
}
