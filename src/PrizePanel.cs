/*
 * Coins are capped at prizeCost before display. For example, 250 coins with a cost of 100 give a
 * full bar and the text 100/100.
 */
using UnityEngine;
using UnityEngine.UI;

// The coins gathered towards the next loot prize.
public class PrizePanel : MonoBehaviour
{
	[SerializeField] private Image progressBar;
	[SerializeField] private Text progressText;
	[SerializeField] private int prizeCost = 100;

	public void UpdateUI()
	{
		int have = Mathf.Min(GameController.numCoins, prizeCost);
		progressBar.fillAmount = have / (float)prizeCost;
		progressText.text = have + "/" + prizeCost;
	}
}
