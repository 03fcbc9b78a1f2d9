/// <summary>
/// One scoreboard row: a PhotonPlayer, an AI view id and a team.
/// </summary>
public class ScoreboardEntry
{
	public PhotonPlayer player;
	public int aiPhotonViewId;
	public int team;
}
