/*
 * Persistent singleton that shows the coin and gem totals from GameController and animates
 * rewards. giveCurrency spawns pooled CoinDinger copies that fly from a chosen origin to the
 * matching counter, each crediting one unit through its callback. Amounts above the shown cap are
 * credited in one lump after the spawns, then the game is saved.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CurrencyUI : MonoBehaviour {

	[SerializeField] private Text coinsText;
	[SerializeField] private Text gemsText;

	[SerializeField] private GameObject canvas;

	[SerializeField] private CoinDinger coinDingerObj;
	[SerializeField] private CoinDinger gemDingerObj;
	[SerializeField] private RectTransform coinDingerTarget;
	[SerializeField] private RectTransform gemDingerTarget;
	[SerializeField] private RectTransform[] dingerOrigin;
	[SerializeField] private GameObject lootPanelButton;
	[SerializeField] private MenuStart startMenuUI;

	[SerializeField] private PrizePanel prizePanel;
	
	private Animation anim;

	public static CurrencyUI currencyUI;
	
	void Awake() {
		DontDestroyOnLoad (this.gameObject);
		currencyUI = this;
		anim = GetComponent<Animation>();
	}
	
	public static CurrencyUI Instance() {
		return currencyUI;
	}
	
	public void UpdateUI() {
		canvas.SetActive(true);
		coinsText.text = GameController.numCoins.ToString();

		prizePanel.UpdateUI();

		gemsText.text = GameController.numGems.ToString();

		// The loot panel button is only ever hidden here, never re-shown, so it stays off once
		// coins reach 100.
		if (GameController.numCoins >= 100) {
			lootPanelButton.SetActive(false);
		}

		startMenuUI.CheckSpendNotification();
	}

	public void Show(bool showing)
	{
		if (showing)
		{
			canvas.SetActive(true);
			UpdateUI();
		} else
		{
			canvas.SetActive(false);
		}
	}

	/// <summary>
	/// originIndx indexes dingerOrigin and must be in range; delay is in seconds before the first
	/// dinger spawns.
	/// </summary>
	public void GiveRewardedCoins(int amount, int originIndx = 0, float delay = 0)
	{
		StartCoroutine(giveCurrency(amount, false, originIndx, delay));
	}

	public void GiveRewardedGems(int amount, int originIndx = 0, float delay = 0)
	{
		StartCoroutine(giveCurrency(amount, true, originIndx, delay));
	}

	IEnumerator giveCurrency(int amount, bool premium, int originIndx, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		// only show 40 pennies for rewarded coins/gems
		int currencyShown = amount;
		// Example: amount 100 gives 40 dingers worth 1 each, and the loop below credits the
		// remaining 60 directly; amount 25 gives 25 dingers and no remainder.
		if (currencyShown > 40)
		{
			currencyShown = 40;
		}

		int currencyGiven = 0;

		CoinDinger dinger = premium ? gemDingerObj : coinDingerObj;

		for (int i = 0; i < currencyShown; i++)
		{
			CoinDinger cd = ObjectPoolManager.CreatePooled(dinger.gameObject, dingerOrigin[originIndx].position, Quaternion.identity).GetComponent<CoinDinger>();
			cd.transform.SetParent(dinger.transform.parent);
			cd.transform.localScale = dinger.transform.localScale;
			cd.transform.position = dingerOrigin[originIndx].position;
			cd.gameObject.SetActive(true);
			// The callback credits a single unit and refreshes the text whenever CoinDinger
			// invokes it, so the totals climb one at a time.
			cd.Go(dingerOrigin[originIndx].position, premium ? gemDingerTarget.position : coinDingerTarget.position, () => {
				if (premium)
				{
					GameController.GetGems(1);
				}
				else
				{
					GameController.GetCoins(1);
				}
				
				UpdateUI();
			});

			++currencyGiven;

			// Spaces out the spawns using Util.WaitForSeconds with bounds of 0.05 and 0.1 seconds.
			yield return Util.WaitForSeconds(0.05f, 0.1f);
		}

		if (currencyGiven < amount)
		{
			if (premium)
			{
				GameController.GetGems(amount - currencyGiven);
			}
			else
			{
				GameController.GetCoins(amount - currencyGiven);
			}
			UpdateUI();
		}

		// Save is called without waiting for dingers still in flight; their one-unit credits come
		// after this call.
		GameController.Save();
	}
}
