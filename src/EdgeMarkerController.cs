using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen-edge markers pointing at living teammates, in their colours (none for the local player).
/// </summary>
public class EdgeMarkerController : MonoBehaviour
{
	public static EdgeMarkerController Instance;

	[SerializeField] private Image[] markers;
	NetworkedPlayer[] players;

	void Awake()
	{
		Instance = this;
		players = new NetworkedPlayer[markers.Length];
		Update();
	}

	public void SetUp(NetworkedPlayer player, int index, Color color)
	{
		players[index] = player;
		markers[index].color = color;
		Update();
	}

	void Update()
	{
		for (int i = 0; i < markers.Length; i++)
			markers[i].gameObject.SetActive(players[i] != null && players[i] != NetworkedPlayer.myPlayer && players[i].IsAlive());
	}
}
