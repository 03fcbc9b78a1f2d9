using UnityEngine;

/// <summary>
/// A rideable dinosaur. The master decides who mounts it; every client then seats the rider.
/// </summary>
public class WorldDinosaur : Photon.MonoBehaviour
{
	public NetworkedPlayer rider;

	[PunRPC]
	void Mount(int playerViewId)
	{
		if (rider == null && PhotonView.Find(playerViewId) != null)
			photonView.RPC("Seat", PhotonTargets.All, playerViewId);
	}

	[PunRPC]
	void Seat(int playerViewId)
	{
		NetworkedPlayer player;
		if (!NetworkedPlayer.TryGetFromPhotonView(PhotonView.Find(playerViewId), out player)) return;
		rider = player;
		player.currentDino = this;
		player.transform.SetParent(transform, false);
		player.transform.localPosition = Vector3.up;
		if (player == NetworkedPlayer.myPlayer) UIManager.Instance().SetDinoPrompt(this);
	}
}
