/*
 * Counts game launches in PlayerPrefs and shows a rate prompt on launches 3, 8, 13 and so on,
 * until the player accepts.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPrompt : MonoBehaviour
{
	[SerializeField]
	private string appStoreLinkAnd;
	[SerializeField]
	private string appStoreLinkIos;
	[SerializeField]
	private string appStoreLinkAmazon;
	[SerializeField]
	private GameObject prompt;
    string link;

	int gameLaunchesRateUs = 1;

	void Start() {
		if (PlayerPrefs.HasKey("gameLaunchesRateUs")) {
			gameLaunchesRateUs += PlayerPrefs.GetInt("gameLaunchesRateUs");
		}
		PlayerPrefs.SetInt ("gameLaunchesRateUs", gameLaunchesRateUs);
		// The link is always taken from appStoreLinkAnd.
		link = appStoreLinkAnd;
		if (gameLaunchesRateUs > 2 && (gameLaunchesRateUs + 2) % 5 == 0 && !PlayerPrefs.HasKey("DidRateUs")) {
			prompt.SetActive(true);
		}
	}
			
	public void PressedYes() {
		prompt.SetActive(false);
		// Accepting sets DidRateUs, which stops the prompt for good. PressedNo only hides it, so
		// it returns five launches later.
		PlayerPrefs.SetInt("DidRateUs", 1);
		GameController.Save();
		Application.OpenURL(link);
		AnalyticsManager.CustomEvent("RateUsResponse_Yes", null);
	}

	public void PressedNo() {
		prompt.SetActive(false);
	}
		
}
