using UnityEngine;

/// <summary>
/// A pickup of one ammo type.
/// </summary>
public class AmmoPickup : WorldPickup
{
	public Weapon.Type ammoType;

	// hidden: it waits out of sight (in a crate) until it is dropped.
	public static AmmoPickup Create(Weapon.Type ammoType, bool hidden)
	{
		AmmoPickup pickup = PickupPool.Instance.New<AmmoPickup>();
		if (pickup != null)
		{
			pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
			pickup.isHidden = hidden;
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
}
