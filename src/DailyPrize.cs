/*
 * Daily prize box driven by Animator triggers. On enable it plays "Available" if the day saved in
 * PlayerPrefs differs from today's day of month from UnbiasedTime. A press shows a rewarded ad
 * when ads are on, or opens the box directly. GivePrize grants gems, records the day and plays
 * "Reset" after 1.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class DailyPrize : MonoBehaviour {

	[SerializeField] private ParticleSystem[] hideParticles;
	[SerializeField] private GameObject iconAds;
	[SerializeField] private GameObject iconNoAds;
	private Animator animator;
	private int day;

	void OnEnable() {
		animator = GetComponent<Animator>();
		CheckNoAds();
		day = UnbiasedTime.Instance.Now().Day;
		if(PlayerPrefs.GetInt("dailyPrizeDay",0) != day) //check if already given
		{
			Show();
		}
	}

	/// <summary>
	/// hideType indexes hideParticles; Play(true) also plays child particle systems.
	/// </summary>
	public void PlayHideParticles(int hideType)
	{
		hideParticles[hideType].Play(true);
	}

	/// <summary>
	/// A noAds value other than 0 or 1 leaves both icons unchanged.
	/// </summary>
	public void CheckNoAds()
	{
		if(AdController.noAds == 0)
		{
			iconAds.SetActive(true);
			iconNoAds.SetActive(false);
		}
		if(AdController.noAds == 1)
		{
			iconAds.SetActive(false);
			iconNoAds.SetActive(true);
		}
	}

	public void PlayLandingSound()
	{
		SoundManager.PlaySound2D(GameSound.Gameplay_ParachuteClose, 1f);
		CheckNoAds();
	}

	public void PlayBounceSound(float volume)
	{
		SoundManager.PlaySound2D(GameSound.Gameplay_Grenade_Bounce, volume);
	}

	public void PlayOpenSound()
	{
		SoundManager.PlaySound2D(GameSound.Menu_DailyPrize, 1f);
	}

	public void PlayResetSound()
	{
		SoundManager.PlaySound2D(GameSound.Menu_DailyBoxReset, 1f);
	}

	public void PressedButton()
	{
		if(AdController.noAds == 0) //we have ads
		{
			AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.PRIZE_BOX);
		}
		else
		{
			OpenPrize();
		}
	}

	public void Show()
	{
		animator.SetTrigger("Available");
	}

	public void OpenPrize()
	{
		animator.SetTrigger("Pressed");
	}

	public void GivePrize()
	{
		// Random.Range with ints excludes the maximum, so this grants 15 to 34 gems, flying from
		// origin index 2.
		CurrencyUI.Instance().GiveRewardedGems( Random.Range(15,35), 2, 0 );
		PlayerPrefs.SetInt("dailyPrizeDay", day);
		StartCoroutine(Reset());
	}

	IEnumerator Reset()
	{
		yield return new WaitForSeconds(1.5f);
		animator.SetTrigger("Reset");
	}

}
