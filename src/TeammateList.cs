/*
 * Populate stores the list and the colours, shows one row per teammate up to the number of name
 * slots, and hides the rest. Update then recolours each name every frame from IsAlive. Icons are
 * indexed with names, so icons needs at least as many entries. Extra icon slots get grey.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD list of teammates: a row each, its icon in the mate's colour, the name dimmed once dead.
/// </summary>
public class TeammateList : MonoBehaviour
{
	public static TeammateList Instance;

	[SerializeField] private Text[] names;
	[SerializeField] private Image[] icons;
	List<NetworkedPlayer> mates = new List<NetworkedPlayer>();
	Color nameColor, deadColor;

	void Awake()
	{
		Instance = this;
	}

	public void Populate(List<NetworkedPlayer> teammates, Color[] iconColors, Color nameColor, Color deadColor)
	{
		mates = teammates;
		this.nameColor = nameColor;
		this.deadColor = deadColor;
		for (int i = 0; i < names.Length; i++)
		{
			bool used = i < teammates.Count;
			names[i].gameObject.SetActive(used);
			icons[i].gameObject.SetActive(used);
			if (!used) continue;
			// A null mate shows an empty name, and Update treats it as dead.
			names[i].text = teammates[i] != null ? teammates[i].name : "";
			icons[i].color = i < iconColors.Length ? iconColors[i] : Color.grey;
		}
		// Update runs at once so the name colours are right before the next frame.
		Update();
	}

	void Update()
	{
		for (int i = 0; i < mates.Count && i < names.Length; i++)
			names[i].color = mates[i] != null && mates[i].IsAlive() ? nameColor : deadColor;
	}
}
