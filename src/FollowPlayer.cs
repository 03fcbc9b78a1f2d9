using UnityEngine;

/// <summary>
/// The camera rig: it follows the player it is given, from an offset.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
	static FollowPlayer instance;

	[SerializeField] private Vector3 offset = new Vector3(0, 12, -8);
	public NetworkedPlayer player;

	public static FollowPlayer Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void SetPlayer(NetworkedPlayer player)
	{
		this.player = player;
	}

	void Update()
	{
		if (player != null) transform.position = player.transform.position + offset;
	}
}
