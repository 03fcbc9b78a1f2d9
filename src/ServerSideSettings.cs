using UnityEngine;

/// <summary>
/// The settings the game server decides; the defaults ship in Resources/ServerSideSettings.json.
/// </summary>
[System.Serializable]
public class ServerSideSettings
{
	static ServerSideSettings current;

	public bool lootSetupRecovery_onJoin;
	public bool allowRequestSetup;
	public bool allowRequestOnComparison;
	public bool ammoRecovery;
	public bool alternateGameEndMethod;
	public bool popupAds;

	public static ServerSideSettings CurrentSettings()
	{
		if (current == null)
		{
			current = JsonUtility.FromJson<ServerSideSettings>(Resources.Load<TextAsset>("ServerSideSettings").text);
		}
		return current;
	}

	public bool UsePopupAds()
	{
		return popupAds;
	}
}
