using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The minimap's teammate dots: each in its mate's colour, placed by the mate's x and z, gone once dead.
/// </summary>
public class MiniMap : MonoBehaviour
{
	static MiniMap instance;

	[SerializeField] private Image[] dots;
	[SerializeField] private float scale = 0.5f;
	List<NetworkedPlayer> mates = new List<NetworkedPlayer>();

	public static MiniMap Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		Update();
	}

	public void SetTeammates(List<NetworkedPlayer> teammates, Color[] colors)
	{
		mates = teammates;
		for (int i = 0; i < dots.Length; i++) dots[i].color = i < colors.Length ? colors[i] : Color.grey;
		Update();
	}

	void Update()
	{
		for (int i = 0; i < dots.Length; i++)
		{
			bool shown = i < mates.Count && mates[i] != null && mates[i].IsAlive();
			dots[i].gameObject.SetActive(shown);
			if (shown) dots[i].transform.localPosition = new Vector3(mates[i].transform.position.x, mates[i].transform.position.z, 0) * scale;
		}
	}
}
