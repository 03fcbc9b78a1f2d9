/// <summary>
/// Holds a single shared static counter, trophyUnlocked.
/// </summary>
public class TrophiesManager
{
	public static int trophyUnlocked;
}
