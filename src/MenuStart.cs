using UnityEngine;

// The start menu: loads the saved game; solosObj/duosObj show the chosen mode.
public class MenuStart : MonoBehaviour
{
	public static MenuStart Instance;
	public GameObject solosObj;
	public GameObject duosObj;
	[SerializeField] private GameObject spendNotification;
	[SerializeField] private int spendGems = 100;

	void Awake()
	{
		Instance = this;
		GameController.Load();
	}

	// The store badge: enough gems to buy something.
	public void CheckSpendNotification()
	{
		spendNotification.SetActive(GameController.numGems >= spendGems);
	}

	// Once an offer popup closes, the menu's currency bar comes back.
	public void DoPostPopupStuff()
	{
		CurrencyUI.Instance().Show(true);
	}
}
