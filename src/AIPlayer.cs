/// <summary>
/// A bot player, run by the master client.
/// </summary>
public class AIPlayer : NetworkedPlayer
{
	public bool spectated;

	// Sent when a client starts spectating this bot.
	[PunRPC]
	void MarkSpectated()
	{
		spectated = true;
	}
}
