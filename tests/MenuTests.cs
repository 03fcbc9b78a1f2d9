/*
 * Drives the main menu's screens from a fresh install and checks saved preferences, shown text,
 * animator states, analytics events and console output. Launch clears PlayerPrefs and the store's
 * static controller so every test starts from nothing, and Log captures what an action writes to
 * the console, which is how ads, opened URLs and store replies are checked. The cross-promotion
 * tests run a local HTTP server on a free loopback port and step the menu frame by frame, sleeping
 * between frames so real requests can finish. Several tests launch more than once, and each launch
 * builds a new menu that reads what the earlier one saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	// A fresh install: nothing saved, the store's static controller not set up yet.
	static MenuScene Launch()
	{
		PlayerPrefs.DeleteAll();
		// The controller is a private static field, so it is reset by reflection; left set, the
		// store would stay set up from an earlier test.
		typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var m = MenuScene.Build();
		// One short frame lets the menu's start-up code run.
		EngineLoop.RunFrame(0.02f);
		return m;
	}

	static string Log(Action a)
	{
		// The old writer is put back in finally, so a throwing action cannot leave console output
		// redirected for later tests.
		var old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		try { a(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	static GameObject Obj(Component c, string path) => c.transform.Find(path).gameObject;
	static string Txt(Component c, string path) => Obj(c, path).GetComponent<Text>().text;
	/// <summary>
	/// Checks layer 0's current state only; a state still being blended into does not count.
	/// </summary>
	static bool InState(Component c, string s) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(s);

	[Fact]
	public void RewardedCoinsFlyInUpTo40TheRestAtOnceAndAreSaved()
	{
		var m = Launch();
		// 55 coins: 40 fly in as dingers and add one each on landing, and the 15 beyond 40 are
		// added at once.
		m.currency.GiveRewardedCoins(55, 1);
		int last = 0, biggestStep = 0;
		for (int i = 0; i < 200; i++)
		{
			EngineLoop.RunFrame(1 / 30f);
			// Tracks the largest rise in one frame over 200 frames, which is the 15 added at once,
			// or 16 if a dinger lands in the same frame.
			biggestStep = Math.Max(biggestStep, GameController.numCoins - last);
			last = GameController.numCoins;
		}
		Assert.Equal(55, GameController.numCoins);
		Assert.InRange(biggestStep, 15, 16); // 40 dingers add one each as they land, the other 15 come at once
		Assert.Equal("55", Txt(m.currency, "Canvas/Coins"));
		Assert.Equal("55/100", Txt(m.currency, "Canvas/PrizePanel/Progress"));
		// Saved once the last dinger has left: the few still flying then land after the save (CurrencyUI's order).
		Assert.InRange(PlayerPrefs.GetInt("numCoins"), 45, 54);
		Assert.True(m.lootButton.activeSelf);

		// 45 more make 100, which fills the prize bar, and the loot button is then hidden.
		m.currency.GiveRewardedCoins(45);
		EngineLoop.Run(6);
		Assert.False(m.lootButton.activeSelf);
		GameController.Save();
		GameController.numCoins = 0;
		// Zeroing the coins first shows that the 100 comes back from what was saved.
		MatchScene.Build(); // its MenuStart loads the saved game
		Assert.Equal(100, GameController.numCoins);
	}

	[Fact]
	public void DailyPrizeOpensAfterTheAdOrAtOnceWithoutAdsAndGivesGemsOncePerDay()
	{
		var m = Launch();
		Assert.True(InState(m.dailyPrize, "Shown"));
		// With ads on, pressing shows a rewarded video before the prize opens.
		Assert.Contains("Ad watched: rewardedVideo", Log(m.dailyPrize.PressedButton));
		Assert.True(InState(m.dailyPrize, "Opened"));
		EngineLoop.Run(1.4f);
		Assert.True(InState(m.dailyPrize, "Opened")); // until 1.5 s after the prize
		// The prize is 15 to 34 gems and the panel then hides.
		EngineLoop.Run(6);
		Assert.InRange(GameController.numGems, 15, 34);
		Assert.Equal(GameController.numGems.ToString(), Txt(m.currency, "Canvas/Gems"));
		Assert.True(InState(m.dailyPrize, "Hidden"));
		// Turning the panel off and on does not show it again the same day.
		m.dailyPrize.gameObject.SetActive(false);
		m.dailyPrize.gameObject.SetActive(true);
		Assert.True(InState(m.dailyPrize, "Hidden"));

		m = Launch();
		// A no-ads purchase is saved as noAds = 1, and CheckNoAds swaps the icons and opens the
		// prize with no ad.
		AdController.Instance().NoAdsPurchased();
		Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
		m.dailyPrize.CheckNoAds();
		Assert.True(Obj(m.dailyPrize, "IconNoAds").activeSelf && !Obj(m.dailyPrize, "IconAds").activeSelf);
		Assert.DoesNotContain("Ad watched", Log(m.dailyPrize.PressedButton));
		Assert.True(InState(m.dailyPrize, "Opened"));
		EngineLoop.Run(6);
		Assert.InRange(GameController.numGems, 15, 34);
	}

	[Fact]
	public void DifficultyLocksByTrophiesThenJoinsOrPlaysAgain()
	{
		var m = Launch();
		var locks = new[] { Obj(m.difficulty, "Canvas/HardLocked"), Obj(m.difficulty, "Canvas/ProLocked") };
		// Hard unlocks at one trophy and pro at four; with none both are locked.
		TrophiesManager.trophyUnlocked = 0;
		m.difficulty.Show(false);
		Assert.True(locks[0].activeSelf && locks[1].activeSelf);
		TrophiesManager.trophyUnlocked = 1;
		m.difficulty.Show(false);
		Assert.True(!locks[0].activeSelf && locks[1].activeSelf);
		TrophiesManager.trophyUnlocked = 4;
		m.difficulty.Show(false);
		Assert.True(!locks[0].activeSelf && !locks[1].activeSelf);

		// Index 2 is PRO; choosing it hides the panel, joins an online room and sends
		// InitiatedJoinMatch.
		m.difficulty.SelectDifficulty(2);
		Assert.Equal(Difficulty.PRO, GameController.difficulty);
		Assert.False(Obj(m.difficulty, "Canvas").activeSelf);
		Assert.True(PhotonNetwork.inRoom && !NetworkManagerWiz.IsInOfflineMode());
		Assert.Equal("InitiatedJoinMatch", AnalyticsManager.sent[AnalyticsManager.sent.Count - 1]);

		PhotonNetwork.LeaveRoom();
		AnalyticsManager.sent.Clear();
		// Show(true) comes from the match-over menu, so joining again sends no analytics event.
		m.difficulty.Show(true);
		m.difficulty.SelectDifficulty(1);
		Assert.Equal(Difficulty.HARD, GameController.difficulty);
		Assert.True(PhotonNetwork.inRoom);
		Assert.Empty(AnalyticsManager.sent); // replayed from the match-over menu
	}

	[Fact]
	public void RegionPanelChecksTheRegionAndChangingItReconnects()
	{
		var m = Launch();
		m.settings.SetActive(true);
		Assert.Equal("eu", m.regionText.GetComponentInChildren<Text>().text);
		// One check per region, eu being first; the check that is on follows the region.
		Assert.Equal(new[] { true, false, false, false, false }, Array.ConvertAll(m.regionChecks, c => c.activeSelf));

		// ASIA is saved as 3, and the fourth check turns on.
		m.settings.GetComponentInChildren<RegionPanel>().ChangeRegion((int)E_REGION.ASIA);
		Assert.Equal(CloudRegionCode.asia, PhotonNetwork.CloudRegion);
		Assert.Equal(E_REGION.ASIA, NetworkManagerWiz.serverRegion);
		Assert.Equal(3, PlayerPrefs.GetInt("serverRegion"));
		Assert.Equal(new[] { false, false, false, true, false }, Array.ConvertAll(m.regionChecks, c => c.activeSelf));
		// Turning the settings off and on refreshes the shown region text.
		m.settings.SetActive(false);
		m.settings.SetActive(true);
		Assert.Equal("asia", m.regionText.GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void RateUsAsksOnLaunches3_8_13UntilRated()
	{
		var m = Launch(); // launch 1
		var asked = new List<int>();
		for (int launch = 2; launch <= 18; launch++)
		{
			// Each copy of the prompt counts as a new launch, starting at launch 2.
			var p = UnityEngine.Object.Instantiate(m.rateUs.gameObject).GetComponent<RateUsPrompt>();
			EngineLoop.RunFrame(0.02f);
			var prompt = Obj(p, "Prompt");
			if (!prompt.activeSelf) continue;
			asked.Add(launch);
			// Saying no on launches 3 and 8 lets it ask again later; yes on 13 opens the store
			// page and sets DidRateUs, after which it never asks again through launch 18.
			if (launch < 13) p.PressedNo();
			else Assert.Contains("OpenURL: market://details?id=com.example.game", Log(p.PressedYes));
			Assert.False(prompt.activeSelf);
		}
		Assert.Equal(new[] { 3, 8, 13 }, asked);
		Assert.Equal(1, PlayerPrefs.GetInt("DidRateUs"));
	}

	// Serves the promo icon and link on 127.0.0.1; /slow.png answers after 3 s.
	static HttpListener Serve(out string url)
	{
		// Port 0 lets the system pick a free port, which is read back and then handed to the
		// HttpListener.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		Task.Run(async () =>
		{
			while (server.IsListening)
			{
				HttpListenerContext c;
				// GetContextAsync throws once the server is stopped, which ends the loop.
				try { c = await server.GetContextAsync(); } catch { return; }
				// Each request runs on its own task, so a delayed answer to the slow image does
				// not hold up the others.
				_ = Task.Run(async () =>
				{
					string path = c.Request.Url.AbsolutePath;
					if (path == "/slow.png") await Task.Delay(3000);
					// The link file returns text, any image path but the missing one returns a
					// short fixed body, and everything else gets a 404.
					byte[] body = path == "/url.txt" ? Encoding.UTF8.GetBytes("https://store.example/other-game") : path.EndsWith(".png") && path != "/missing.png" ? new byte[] { 137, 80, 78, 71 } : null;
					try
					{
						if (body == null) c.Response.StatusCode = 404;
						else c.Response.OutputStream.Write(body);
						c.Response.Close();
					}
					catch { } // the test has stopped the server
				});
			}
		});
		return server;
	}

	// A later session's menu presents the promo, with the icon at iconPath, at its start.
	static MenuScene Promo(string url, string iconPath, float dt = 0.005f)
	{
		var m = MenuScene.Build();
		// Points the promo at the local server before its first frame runs.
		m.promo.textureQueryUrl = url + iconPath;
		m.promo.destinationQueryUrl_and = url + "url.txt";
		// Stops once the widget shows or the promo is destroyed; Unity's == reports a destroyed
		// object as null. The limit is 300 frames.
		for (int i = 0; i < 300 && m.promo != null && !m.promo.widget.activeSelf; i++)
		{
			// The sleep gives the real request time to finish between frames; with dt 0.005, 300
			// frames make 1.5 s of game time.
			Thread.Sleep(5);
			EngineLoop.RunFrame(dt);
		}
		return m;
	}

	[Fact]
	public void CrossPromoShowsTheFetchedIconAndOpensTheLinkOnceAFailedFetchOrKillRemovesIt()
	{
		using var server = Serve(out string url);
		// On the first session the promo removes itself, so the following builds count as later
		// sessions.
		Assert.True(Launch().promo == null); // the first session removes it, the second presents it
		var m = Promo(url, "icon.png");
		Assert.True(m.promo.widget.activeSelf && m.promo.GetComponent<Animation>().isPlaying);
		var icon = m.promo.objectToTexture.GetComponent<Renderer>();
		Assert.True(icon.enabled && icon.material.mainTexture != null);
		// Clicking opens the fetched link, removes the promo and saves promoPressed so it is not
		// shown again.
		Assert.Contains("OpenURL: https://store.example/other-game", Log(m.promo.OnClick));
		Assert.True(m.promo == null);
		Assert.Equal(1, PlayerPrefs.GetInt("promoPressed"));

		// A 404 for the icon removes the promo.
		Assert.True(Promo(url, "missing.png").promo == null);
		PlayerPrefs.SetInt("promoPressed", 0);
		m = Promo(url, "icon.png");
		m.promo.OnKill();
		Assert.True(m.promo == null);
		Assert.Equal("CrossPromo_Dismissed", AnalyticsManager.sent[AnalyticsManager.sent.Count - 1]);
	}

	[Fact]
	public void CrossPromoIsRemovedWhenSlowOrInTheFirstSessionOrWithoutAdsOrOnceClicked()
	{
		using var server = Serve(out string url);
		Assert.True(Launch().promo == null);
		// With dt 0.05 the 300 frames make 15 s of game time but only about 1.5 s of real time, so
		// the promo gives up before the 3 s image arrives.
		Assert.True(Promo(url, "slow.png", 0.05f).promo == null);
		PlayerPrefs.SetInt("noAds", 1);
		Assert.True(Promo(url, "icon.png").promo == null);

		PlayerPrefs.SetInt("noAds", 0);
		// A promo already clicked for the same link is removed at once.
		PlayerPrefs.SetString("promoLink", "https://store.example/other-game");
		PlayerPrefs.SetInt("promoPressed", 1);
		Assert.True(Promo(url, "icon.png").promo == null);
	}

	[Fact]
	public void StoreShowsPricesDeclinesUnapprovedAndGivesWhatAnApprovedPurchaseBuys()
	{
		var m = Launch();
		var p = m.purchaser;
		p.ShowCoins();
		Assert.Equal("$0.01", p.coins1Text.text);
		Assert.Equal("$0.01", p.noAdsHeroPrice[1].text);
		Assert.True(p.noAdsHeroStoreButton.activeSelf && p.noAdsStoreButton.activeSelf);
		// diamondMember is saved as 0 on launch, not left unset.
		Assert.Equal(0, PlayerPrefs.GetInt("diamondMember", -1));
		// Restoring is only supported on some platforms and just logs on this one.
		Assert.Contains("Not supported on this platform. Current = LinuxPlayer", Log(p.RestorePurchases));

		// A purchase the store does not approve is declined and gives nothing.
		Assert.Contains("PaymentDeclined", Log(p.BuyGemsPack));
		Assert.Equal(0, GameController.numGems);

		// Approves only the next purchase, so each paid call below needs its own approval.
		StandInStore.ApproveNextPurchase();
		p.BuyGemsPack();
		Assert.Equal(300, GameController.numGems);
		Assert.Equal(300, PlayerPrefs.GetInt("numGems"));
		Assert.True(m.confirmWindow.activeSelf);
		// An approved gems pack adds 300 gems, saves them and shows the confirm window and spend
		// notification.
		Assert.Equal("You got 300 gems!", Txt(m.confirmWindow.transform, "Message"));
		Assert.True(m.spendNotification.activeSelf);

		StandInStore.ApproveNextPurchase();
		p.BuyNoAdsAndHeroPack();
		// The pack's effects are checked after 0.1 s.
		EngineLoop.Run(0.1f);
		Assert.Equal(1, AdController.noAds);
		// The pack unlocks the vincent and ranger heads but not churchill.
		Assert.Equal(new[] { 1, 1, 0 }, Array.ConvertAll(new[] { "vincent", "ranger", "churchill" }, h => PlayerPrefs.GetInt("unlocked_" + h + "_head")));
		Assert.False(p.noAdsHeroStoreButton.activeSelf || m.heroOfferWindow.activeSelf);
		Assert.Equal("Owned", p.heroPackPrice.text);
		var facing = m.wheel.transform.localRotation * Vector3.forward; // turned 2/5 round to vincent, the 3rd of 5 skins
		// A turn of 144 degrees, 2/5 of 360, in the negative direction about y takes forward to
		// (-sin 144, 0, cos 144), about (-0.588, 0, -0.809).
		Assert.Equal(-0.588f, facing.x, 2);
		Assert.Equal(-0.809f, facing.z, 2);
	}

	[Fact]
	public void OwnedProductsAreNotBoughtAgain()
	{
		var m = Launch();
		AdController.Instance().NoAdsPurchased();
		PlayerPrefs.SetInt("beastPackPurchased", 1);
		AnalyticsManager.sent.Clear();
		// Owned products start no purchase, so no analytics event is sent.
		m.purchaser.BuyNoAds();
		m.purchaser.BuyBeastPack();
		Assert.Empty(AnalyticsManager.sent);
		m.purchaser.ShowCoins();
		Assert.Equal("Owned", m.purchaser.noAdsPrice.text);
		Assert.False(m.purchaser.noAdsHeroStoreButton.activeSelf);
	}
}
