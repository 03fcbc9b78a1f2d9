using UnityEngine;

/// <summary>
/// Mission progress: how many items the player has equipped for each goal and rarity, kept in PlayerPrefs.
/// </summary>
public class MissionsManager
{
	static readonly MissionsManager instance = new MissionsManager();

	public static MissionsManager Instance()
	{
		return instance;
	}

	public void EquippedItem(MissionGoal goal, Rarity rarity, int worldCounterpartId)
	{
		PlayerPrefs.SetInt(Key(goal, rarity), Count(goal, rarity) + 1);
	}

	public int Count(MissionGoal goal, Rarity rarity)
	{
		return PlayerPrefs.GetInt(Key(goal, rarity), 0);
	}

	static string Key(MissionGoal goal, Rarity rarity)
	{
		return "mission_" + goal + "_" + rarity;
	}
}
