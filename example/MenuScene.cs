/*
 * Build creates every menu object under one root in a fixed order and wires each component to
 * children made for it. Anything a later component needs is created first and passed on: the ad
 * controller, the daily prize, the settings and the character wheel. Windows, notices and dingers
 * are made inactive through the helpers, so they stay hidden until their own code shows them. The
 * returned MenuScene keeps references to the key objects for callers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The menu scene: currency bar, daily prize, difficulty, settings with the region, rate us, cross-promo and store.</summary>
public class MenuScene
{
	public GameObject root, settings, lootButton, spendNotification, confirmWindow, heroOfferWindow;
	public GameObject[] regionChecks;
	public MenuStart menuStart;
	public CurrencyUI currency;
	public DailyPrize dailyPrize;
	public DifficultySelect difficulty;
	public RegionText regionText;
	public RateUsPrompt rateUs;
	public PromoButton promo;
	public Purchaser purchaser;
	public CharacterWheel wheel;

	/// <summary>
	/// Pass false for windows and notices that must start hidden.
	/// </summary>
	static GameObject Go(string name, Transform parent, bool active = true)
	{
		var g = Scene.UI(name, parent);
		g.SetActive(active);
		return g;
	}

	static Text T(string name, Transform parent) => Scene.Add<Text>(name, parent);

	static RectTransform At(string name, Transform parent, float x, float y)
	{
		var t = (RectTransform)Scene.UI(name, parent).transform;
		t.anchoredPosition = new Vector2(x, y);
		return t;
	}

	/// <summary>
	/// Coin and gem dingers start inactive, so none shows until something turns it on.
	/// </summary>
	static CoinDinger Dinger(string name, Transform parent)
	{
		var d = Scene.Add<CoinDinger>(name, parent);
		d.gameObject.SetActive(false);
		return d;
	}

	static CharacterWheel.Skin Skin(string head, string productId) => new CharacterWheel.Skin { head = head, productId = productId };

	public static MenuScene Build()
	{
		var m = new MenuScene();
		m.root = Scene.Begin("Menu");
		var r = m.root.transform;

		Scene.Add<NetworkManagerWiz>("NetworkManager", r);
		// The ad controller is kept here so that the daily prize and the promo button, built
		// further down, can be wired to it afterwards.
		var ads = Scene.Add<AdController>("AdController", r);

		var confirm = Scene.Add<ConfirmationWindow>("ConfirmationWindow", r);
		m.confirmWindow = Go("Window", confirm.transform, false);
		// The message Text is a child of the hidden window, so it shows only once Open activates
		// that window.
		Scene.Wire(confirm, new { window = m.confirmWindow, message = T("Message", m.confirmWindow.transform) });

		m.menuStart = Scene.Add<MenuStart>("MenuStart", r);
		var ms = m.menuStart.transform;
		m.spendNotification = Go("SpendNotification", ms, false);
		// Solos starts shown and Duos starts hidden.
		Scene.Wire(m.menuStart, new { solosObj = Go("Solos", ms), duosObj = Go("Duos", ms, false), spendNotification = m.spendNotification });

		m.currency = Scene.Add<CurrencyUI>("CurrencyUI", r);
		var canvas = Scene.UI("Canvas", m.currency.transform, typeof(Canvas));
		var c = canvas.transform;
		var prize = Scene.Add<PrizePanel>("PrizePanel", c);
		Scene.Wire(prize, new { progressBar = Scene.Add<Image>("Bar", prize.transform), progressText = T("Progress", prize.transform) });
		m.lootButton = Go("LootButton", c);
		// The coin and gem targets sit at anchored positions (-300, 500) and (300, 500). The three
		// origins run down the middle at y 0, -400 and -200.
		Scene.Wire(m.currency, new
		{
			coinsText = T("Coins", c), gemsText = T("Gems", c), canvas,
			coinDingerObj = Dinger("CoinDinger", c), gemDingerObj = Dinger("GemDinger", c),
			coinDingerTarget = At("CoinTarget", c, -300, 500), gemDingerTarget = At("GemTarget", c, 300, 500),
			dingerOrigin = new[] { At("Origin0", c, 0, 0), At("Origin1", c, 0, -400), At("Origin2", c, 0, -200) },
			lootPanelButton = m.lootButton, startMenuUI = m.menuStart, prizePanel = prize,
		});

		var box = Scene.UI("DailyPrize", r, typeof(Animator), typeof(DailyPrize));
		// The trigger Available moves Hidden to Shown, Pressed moves Shown to Opened, and Reset
		// moves Opened back to Hidden. Entering Shown calls PlayLandingSound. Entering Opened
		// calls PlayOpenSound and then GivePrize. Entering Hidden calls PlayResetSound and
		// PlayHideParticles with the argument 0. These methods are looked for on the components of
		// the box object, DailyPrize among them.
		box.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Hidden")
			.AddTransition("Hidden", "Available", "Shown").AddTransition("Shown", "Pressed", "Opened").AddTransition("Opened", "Reset", "Hidden")
			.AddEvent("Shown", "PlayLandingSound").AddEvent("Opened", "PlayOpenSound").AddEvent("Opened", "GivePrize")
			.AddEvent("Hidden", "PlayResetSound").AddEvent("Hidden", "PlayHideParticles", 0);
		m.dailyPrize = box.GetComponent<DailyPrize>();
		Scene.Wire(m.dailyPrize, new
		{
			hideParticles = new[] { Scene.Add<ParticleSystem>("Dust", box.transform), Scene.Add<ParticleSystem>("Confetti", box.transform) },
			iconAds = Go("IconAds", box.transform), iconNoAds = Go("IconNoAds", box.transform, false),
		});
		Scene.Wire(ads, new { dailyPrize = m.dailyPrize });

		m.difficulty = Scene.Add<DifficultySelect>("DifficultySelect", r);
		var dc = Go("Canvas", m.difficulty.transform, false).transform;
		Scene.Wire(m.difficulty, new
		{
			canvas = dc.gameObject, deathMenu = Scene.Add<MenuMatchOverMP>("MatchOverMenu", r),
			hardLockedButton = Go("HardLocked", dc), proLockedButton = Go("ProLocked", dc),
		});

		m.settings = Scene.UI("Settings", r, typeof(SettingsMenu));
		m.settings.SetActive(false);
		var s = m.settings.transform;
		var region = Scene.Add<RegionPanel>("RegionPanel", s);
		var rp = region.transform;
		// The checks are listed as Auto, US, EU, Asia and SA, the same order as
		// NetworkManagerWiz.regionCodes.
		m.regionChecks = new[] { Go("Auto", rp), Go("US", rp), Go("EU", rp), Go("Asia", rp), Go("SA", rp) };
		Scene.Wire(region, new { check_auto = m.regionChecks[0], check_us = m.regionChecks[1], check_eu = m.regionChecks[2], check_asia = m.regionChecks[3], check_sa = m.regionChecks[4] });
		m.regionText = Scene.Add<RegionText>("RegionText", s);
		Scene.Wire(m.regionText, new { txt = T("Text", m.regionText.transform) });

		m.rateUs = Scene.Add<RateUsPrompt>("RateUs", r);
		Scene.Wire(m.rateUs, new
		{
			appStoreLinkAnd = "market://details?id=com.example.game", appStoreLinkIos = "itms-apps://itunes.apple.com/app/id0000000000",
			appStoreLinkAmazon = "amzn://apps/android?p=com.example.game", prompt = Go("Prompt", m.rateUs.transform, false),
		});

		m.promo = Scene.UI("PromoButton", r, typeof(Animation), typeof(PromoButton)).GetComponent<PromoButton>();
		// These two are assigned directly rather than wired, so these PromoButton members must be
		// accessible from this class.
		m.promo.objectToTexture = Scene.Node("Icon", m.promo.transform, typeof(MeshRenderer));
		m.promo.widget = Go("Widget", m.promo.transform);
		Scene.Wire(ads, new { promoButton = m.promo });

		m.wheel = Scene.Add<CharacterWheel>("CharacterWheel", r);
		// Vincent and ranger name the same product id, and the default head has an empty id.
		Scene.Wire(m.wheel, new
		{
			skins = new[]
			{
				Skin("default_head", ""), Skin("cowgirl_head", Purchaser.kProductID_cowgirl), Skin("vincent_head", Purchaser.kProductID_survivorpack),
				Skin("ranger_head", Purchaser.kProductID_survivorpack), Skin("churchill_head", Purchaser.kProductID_beastpack),
			}
		});

		m.purchaser = Scene.Add<Purchaser>("Purchaser", r);
		var pc = Go("Canvas", m.purchaser.transform, false).transform;
		// The offer window is placed under the root rather than under the hidden purchaser canvas.
		// Its price Text is the second entry of noAdsHeroPrice.
		m.heroOfferWindow = Go("NoAdsHeroOffer", r, false);
		// Settings and the wheel are built above, so both exist by the time the purchaser is
		// wired.
		Scene.Wire(m.purchaser, new
		{
			coins1Text = T("GemsPackPrice", pc), beastPackPrice = T("BeastPackPrice", pc), heroPackPrice = T("HeroPackPrice", pc),
			noAdsPrice = T("NoAdsPrice", pc), noAdsHeroPrice = new[] { T("NoAdsHeroPrice", pc), T("NoAdsHeroOfferPrice", m.heroOfferWindow.transform) },
			noAdsHeroStoreButton = Go("NoAdsHeroButton", pc), noAdsHeroOfferWindow = m.heroOfferWindow, noAdsStoreButton = Go("NoAdsButton", pc),
			diamondMemPriceMonthly = T("DiamondMonthly", pc), diamondMemPriceYearly = T("DiamondYearly", pc),
			diamondWindow = Go("DiamondWindow", pc, false), diamondCoinsWindow = Go("DiamondCoinsWindow", pc, false),
			canvas = pc.gameObject, coinGroup = Go("CoinGroup", pc, false),
			settingsMenu = m.settings.GetComponent<SettingsMenu>(), characterWheel = m.wheel,
		});

		// If the root is still inactive here, this call first runs Awake and OnEnable on
		// everything below it, after all wiring is done. On a root that is already active it
		// changes nothing.
		m.root.SetActive(true);
		return m;
	}
}
