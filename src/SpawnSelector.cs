/*
 * Awake sets the static Instance and hides every teammate marker. SetMarker then shows one marker
 * at a world position with its colour and name, and HideMarker hides it again. The markers and
 * markerNames arrays are indexed together, so both need an entry at every index passed in.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The spawn map: the local player's marker and one marker for each teammate's chosen spawn.
/// </summary>
public class SpawnSelector : MonoBehaviour
{
	public static SpawnSelector Instance;

	[SerializeField] private Image mainMarker;
	[SerializeField] private Text mainName;
	[SerializeField] private Image[] markers;
	[SerializeField] private Text[] markerNames;

	void Awake()
	{
		Instance = this;
		foreach (var m in markers) m.gameObject.SetActive(false);
	}

	public void SetMainMarkerColor(Color color, string playerName)
	{
		mainMarker.color = color;
		mainName.text = playerName;
	}

	public void SetMarker(int index, Vector3 position, Color color, string playerName)
	{
		markers[index].gameObject.SetActive(true);
		markers[index].color = color;
		markers[index].transform.position = position;
		markerNames[index].text = playerName;
	}

	public void HideMarker(int index)
	{
		markers[index].gameObject.SetActive(false);
	}
}
