/*
 * Awake reads the saved region before Start connects. ChangeRegion saves a new region and
 * reconnects only when already connected, so while offline the choice waits for the next Connect.
 * JoinRandomGame counts the match and sets offline mode before it joins a room.
 */
using UnityEngine;

// Connects to Photon in the chosen region (PlayerPrefs "serverRegion") and joins matches.
public class NetworkManagerWiz : MonoBehaviour
{
	public static E_REGION serverRegion;
	static NetworkManagerWiz _instance;
	/// <summary>
	/// This array is indexed by the E_REGION value, so its order must follow that enum. Connect
	/// reads it only for regions other than AUTO.
	/// </summary>
	static readonly CloudRegionCode[] regionCodes = { CloudRegionCode.none, CloudRegionCode.us, CloudRegionCode.eu, CloudRegionCode.asia, CloudRegionCode.sa };
	const string gameVersion = "1.0";

	void Awake()
	{
		_instance = this;
		serverRegion = (E_REGION)PlayerPrefs.GetInt("serverRegion", 0);
	}

	void Start()
	{
		if (!PhotonNetwork.connected) Connect();
	}

	public static NetworkManagerWiz Instance()
	{
		return _instance;
	}

	public static bool IsInOfflineMode()
	{
		return PhotonNetwork.offlineMode;
	}

	// offline: a match against bots on this device, without the server.
	public void JoinRandomGame(bool offline)
	{
		GameController.matchesRun++;
		PhotonNetwork.offlineMode = offline;
		// Online play connects first when needed, and JoinRandomRoom follows at once without
		// waiting for that connection.
		if (!offline && !PhotonNetwork.connected) Connect();
		PhotonNetwork.JoinRandomRoom();
	}

	public void ChangeRegion(E_REGION region)
	{
		serverRegion = region;
		PlayerPrefs.SetInt("serverRegion", (int)region);
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
			Connect();
		}
	}

	void Connect()
	{
		if (serverRegion == E_REGION.AUTO) PhotonNetwork.ConnectToBestCloudServer(gameVersion);
		else PhotonNetwork.ConnectToRegion(regionCodes[(int)serverRegion], gameVersion);
	}
}
