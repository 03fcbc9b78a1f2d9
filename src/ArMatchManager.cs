/// <summary>
/// The augmented-reality match mode (the arena on a table top).
/// </summary>
public class ArMatchManager
{
	public static bool inArMode;
}
