using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD slot of the health packs carried, and of a health pickup near the player.
/// </summary>
public class HealthSlot : MonoBehaviour
{
	[SerializeField] private Text countText;
	[SerializeField] private GameObject comparison;
	[SerializeField] private Text comparisonText;

	public void Populate(int count)
	{
		countText.text = count.ToString();
	}

	public void SetComparison(HealthPickup pickup)
	{
		comparison.SetActive(pickup != null);
		if (pickup != null) comparisonText.text = "+" + pickup.count;
	}
}
