using UnityEngine;

// The player's game state, static as the scripts use it; coins and gems are saved in PlayerPrefs.
public class GameController
{
	public static int numCoins;
	public static int numGems;
	public static Difficulty difficulty;
	public static int matchesRun;
	public static bool arMode;

	public static void GetCoins(int amount)
	{
		numCoins += amount;
	}

	public static void GetGems(int amount)
	{
		numGems += amount;
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("numCoins", numCoins);
		PlayerPrefs.SetInt("numGems", numGems);
		PlayerPrefs.Save();
	}

	public static void Load()
	{
		numCoins = PlayerPrefs.GetInt("numCoins", 0);
		numGems = PlayerPrefs.GetInt("numGems", 0);
	}
}
