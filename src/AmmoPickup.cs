using UnityEngine;

/// <summary>A pickup of one ammo type: the master gives its amount to the picker by the player's GiveAmmo.</summary>
public class AmmoPickup : WorldPickup
{
	static readonly int[] amounts = { 0, 18, 8, 5 };
	public Weapon.Type ammoType;

	// hidden: it waits out of sight (in a crate) until it is dropped.
	public static AmmoPickup Create(Weapon.Type ammoType, bool hidden)
	{
		AmmoPickup pickup = PickupPool.Instance.New<AmmoPickup>();
		if (pickup != null)
		{
			pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
			pickup.isHidden = hidden;
			if (hidden) pickup.Hide();
		}
		return pickup;
	}

	[PunRPC]
	void SetUp(Weapon.Type type)
	{
		ammoType = type;
		isSetUp = true;
		DisableShadows();
		MaximizeBoundsForAR();
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine && isSetUp) photonView.RPC("SetUp", newPlayer, (int)ammoType);
	}

	public override void DoPickup(int pickerId) => photonView.RPC("PickUp", PhotonTargets.MasterClient, pickerId);

	[PunRPC]
	void PickUp(int pickerId)
	{
		PhotonView picker = PhotonView.Find(pickerId);
		if (!PhotonNetwork.isMasterClient || (isHidden && crateId == -1) || picker == null) return;
		picker.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, amounts[(int)ammoType], transform.position, photonView.viewID);
		isHidden = true;
		Hide();
		Uncrate();
	}
}
