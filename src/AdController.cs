using UnityEngine;
using UnityEngine.Advertisements;

// Ads through the ad service; noAds (0 or 1) is kept under PlayerPrefs "noAds". The menu's start presents the cross-promo.
public class AdController : MonoBehaviour
{
	public enum RewardID { PRIZE_BOX }

	public static int noAds;
	static AdController _instance;
	const string rewardedPlacement = "rewardedVideo";
	[SerializeField] private DailyPrize dailyPrize;
	[SerializeField] private PromoButton promoButton;

	void Awake()
	{
		_instance = this;
		noAds = PlayerPrefs.GetInt("noAds", 0);
	}

	void Start()
	{
		promoButton.Present();
	}

	public static AdController Instance()
	{
		return _instance;
	}

	// The reward comes only for a video watched to the end.
	public void ShowRewardedVideoAd(RewardID id)
	{
		Advertisement.Show(rewardedPlacement, new ShowOptions { resultCallback = result => {
			if (result == ShowResult.Finished && id == RewardID.PRIZE_BOX)
			{
				dailyPrize.OpenPrize();
			}
		}});
	}

	public void NoAdsPurchased()
	{
		noAds = 1;
		PlayerPrefs.SetInt("noAds", 1);
		PlayerPrefs.Save();
	}

	public bool UsingInterstitials()
	{
		return noAds == 0 && ServerSideSettings.CurrentSettings().UsePopupAds();
	}
}
