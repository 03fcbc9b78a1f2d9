/*
 * Sells in-app products through Unity Purchasing and turns each completed purchase into game
 * content, price labels and saved flags. One instance survives scene loads and is reachable
 * through a static reference. The store handles are static, so the catalog is registered only
 * once. Registration is asynchronous: OnInitialized stores the handles, records subscription
 * status and fills the price labels, while OnInitializeFailed fills them with placeholders. Buy
 * calls go through BuyProductID, and the store then answers through ProcessPurchase or
 * OnPurchaseFailed. ProcessPurchase grants content by product id, then saves, closes the store
 * canvas and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Purchaser : MonoBehaviour, IStoreListener
{
/// <summary>
/// Store product ids. Each is registered under this exact string in InitializePurchasing and
/// matched with an ordinal comparison in ProcessPurchase, so a change has to be made in both
/// places.
/// </summary>
public static string kProductIDNoAds = "wiz_dinosroyale_noads1";
public static string kProductIDGemsPack = "wiz_dinosroyale_gemspack";
//player skins products
public static string kProductID_cowgirl = "wiz_dinosroyale_cowgirl";
public static string kProductID_cyborg = "wiz_dinosroyale_cyborg";
public static string kProductID_gonch = "wiz_dinosroyale_gonch";
public static string kProductID_jetjockey = "wiz_dinosroyale_jetjockey";
public static string kProductID_kitten = "wiz_dinosroyale_kitten";
public static string kProductID_koman = "wiz_dinosroyale_koman";
public static string kProductID_vic = "wiz_dinosroyale_vic";
public static string kProductID_raggenbone = "wiz_dinosroyale_raggenbone";
public static string kProductID_oldman = "wiz_dinosroyale_oldman";
public static string kProductID_soldier = "wiz_dinosroyale_soldier";
public static string kProductID_francine = "wiz_dinosroyale_francine";
public static string kProductID_cowboy = "wiz_dinosroyale_cowboy";
public static string kProductID_ritchie = "wiz_dinosroyale_ritchie";
public static string kProductID_grimesse = "wiz_dinosroyale_grimesse";
public static string kProductID_beastpack = "wiz_dinosroyale_beastpack";
public static string kProductID_survivorpack = "wiz_dinosroyale_survivorpack";
public static string kProductID_noads_heropack = "wiz_dinosroyale_noads_heropack";
public static string kProductID_diamond_membership = "wiz_dinosroyale_diamond_mem";

/// <summary>
/// Static so the handles outlive this component and are shared by every instance; Start checks this
/// one to skip registering the catalog again.
/// </summary>
private static IStoreController m_StoreController;          // The Unity Purchasing system.
private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

public Text coins1Text;
public Text beastPackPrice;
public Text heroPackPrice;
public Text noAdsPrice;
/// <summary>
/// UpdatePurchaseUIs writes the bundle price into elements 0 and 1, so this array needs at least
/// two entries.
/// </summary>
public Text[] noAdsHeroPrice;
public GameObject noAdsHeroStoreButton;
public GameObject noAdsHeroOfferWindow;
public GameObject noAdsStoreButton;

[SerializeField]
private Text diamondMemPriceMonthly;
[SerializeField]
private Text diamondMemPriceYearly;
[SerializeField]
private GameObject diamondWindow;
[SerializeField]
private GameObject diamondCoinsWindow;

[SerializeField]
private GameObject canvas;
[SerializeField]
private GameObject coinGroup;

[SerializeField]
private SettingsMenu settingsMenu;
[SerializeField]
private CharacterWheel characterWheel;

/// <summary>
/// Assigned in Awake, so it refers to the most recently awakened instance.
/// </summary>
public static Purchaser purchaser;

private int specialOfferAvailable;

/// <summary>
/// Created only in OnInitialized, and only when the membership product has a receipt; otherwise it
/// stays null.
/// </summary>
private SubscriptionManager subscriptionManager;

void Awake()
{
	// Keeps the purchaser and its listener alive across scene loads, so a purchase that completes
	// after a scene change still reaches ProcessPurchase.
	GameObject.DontDestroyOnLoad(this.gameObject);
	purchaser = this;
}

public static Purchaser Instance()
{
	return purchaser;
}

/// <summary>
/// Refreshes the prices before showing the canvas, so owned packs already read as owned when the
/// store appears.
/// </summary>
public void ShowCoins()
{
	coinGroup.SetActive(true);
	SoundManager.PlaySound2D(GameSound.Menu_gunLoad, 1f);
	UpdatePurchaseUIs();
	ShowCanvas();
}

public void ShowCanvas()
{
	canvas.SetActive(true);
}

/// <summary>
/// Also called at the end of ProcessPurchase, so every successful purchase closes the store and
/// saves the game.
/// </summary>
public void Dismiss()
{	
	canvas.SetActive(false);
	SoundManager.PlayMenuSoundStatic(false);
	GameController.Save();
}

private void Start()
{
	if (m_StoreController == null)
	{
		InitializePurchasing();
	}
}

/// <summary>
/// Registers every product with its type and passes this object as the listener; the outcome
/// arrives later through OnInitialized or OnInitializeFailed.
/// </summary>
public void InitializePurchasing() 
{	
	if (IsInitialized())
	{
		return;
	}
	var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

	// The gems pack is the only consumable and can be bought again; the membership is a
	// subscription; everything else is non-consumable.
	builder.AddProduct(kProductIDGemsPack, ProductType.Consumable);
 	builder.AddProduct(kProductID_cowgirl, ProductType.NonConsumable);
	builder.AddProduct(kProductID_cyborg, ProductType.NonConsumable);
	builder.AddProduct(kProductID_gonch, ProductType.NonConsumable);
	builder.AddProduct(kProductID_jetjockey, ProductType.NonConsumable);
	builder.AddProduct(kProductID_kitten, ProductType.NonConsumable);
	builder.AddProduct(kProductID_koman, ProductType.NonConsumable);
	builder.AddProduct(kProductID_raggenbone, ProductType.NonConsumable);
	builder.AddProduct(kProductID_oldman, ProductType.NonConsumable);
	builder.AddProduct(kProductID_soldier, ProductType.NonConsumable);
	builder.AddProduct(kProductID_francine, ProductType.NonConsumable);
	builder.AddProduct(kProductID_cowboy, ProductType.NonConsumable);
	builder.AddProduct(kProductID_ritchie, ProductType.NonConsumable);
	builder.AddProduct(kProductID_grimesse, ProductType.NonConsumable);
	builder.AddProduct(kProductID_beastpack, ProductType.NonConsumable);
	builder.AddProduct(kProductID_survivorpack, ProductType.NonConsumable);
	builder.AddProduct(kProductID_noads_heropack, ProductType.NonConsumable);
	builder.AddProduct(kProductID_diamond_membership, ProductType.Subscription);
	builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);

	UnityPurchasing.Initialize(this, builder);
}

public bool IsInitialized()
{
	// Both handles are set together in OnInitialized, so either one being null means
	// initialization has not finished.
	return m_StoreController != null && m_StoreExtensionProvider != null;
}

/// <summary>
/// Returns the placeholder "-.--" before initialization, whereas GetPrice returns an empty string
/// in the same case.
/// </summary>
public string GetProductPrice(string productID)
{
	if (IsInitialized())
	{
		return m_StoreController.products.WithID(productID).metadata.localizedPriceString;
	}
	return "-.--";
}

public void BuyGemsPack()
{
	BuyProductID(kProductIDGemsPack);
}

/// <summary>
/// The flag is set to 1 in ProcessPurchase, so after a purchase this call does nothing.
/// </summary>
public void BuyBeastPack()
{
	if (PlayerPrefs.GetInt ("beastPackPurchased", 0) == 0) {
		BuyProductID (kProductID_beastpack);
	}
}

public void BuySurvivorPack()
{
	if (PlayerPrefs.GetInt ("heroPackPurchased", 0) == 0) {
		BuyProductID (kProductID_survivorpack);
	}
}

/// <summary>
/// Has no ownership check, unlike the other pack purchases.
/// </summary>
public void BuyNoAdsAndHeroPack()
{
	BuyProductID(kProductID_noads_heropack);
}

public void BuyNoAds()
{
	// Buys only while AdController.noAds is 0; UpdatePurchaseUIs uses the same test to choose
	// between the price and the owned text.
	if (AdController.noAds == 0) {
		BuyProductID (kProductIDNoAds);
	}
}

public void BuySubscription()
{
}

/// <summary>
/// The analytics event is sent before the initialization check, so it also counts attempts that
/// fail. The product must exist and be available to purchase. Failures here are only logged and the
/// UI gets no callback.
/// </summary>
public void BuyProductID(string productId)
{
	var param = new Dictionary<string, object>() {{ "IAP_ID", productId }};
	AnalyticsManager.CustomEvent("AttemptedIAPPurchase", param);
	if (IsInitialized ())
	{
		Product product = m_StoreController.products.WithID(productId);
		if (product != null && product.availableToPurchase)
		{
			Util.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
            // Asynchronous; the store later calls ProcessPurchase on success or OnPurchaseFailed
            // on failure.
            m_StoreController.InitiatePurchase(product);
		}
		else
		{
            Util.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
    }
    else
	{
        Util.Log("BuyProductID FAIL. Not initialized.");
    }
}

/// <summary>
/// Runs only on iPhone and macOS players. Restored transactions come back through ProcessPurchase,
/// and the callback here only logs the result.
/// </summary>
public void RestorePurchases()
	{
		if (!IsInitialized())
		{
        Util.Log("RestorePurchases FAIL. Not initialized.");
        return;
    }

    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) 
		{
        Util.Log("RestorePurchases started ...");
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        apple.RestoreTransactions((result) => {
            Util.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
        });
    }
    else 
		{
        Util.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }
}

public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
{
	Util.Log("OnInitialized: PASS");
	m_StoreController = controller;
	m_StoreExtensionProvider = extensions;

	// The membership flag is 1 only when isSubscribed returns Result.True. Any other result, or a
	// missing receipt, stores 0.
	Product subPro = m_StoreController.products.WithID (kProductID_diamond_membership);
	if (subPro.receipt != null) {
		subscriptionManager = new SubscriptionManager (subPro, null);
		PlayerPrefs.SetInt ("diamondMember", subscriptionManager.getSubscriptionInfo ().isSubscribed () == Result.True ? 1 : 0);
	} else {
		PlayerPrefs.SetInt ("diamondMember", 0);
	}

	UpdatePurchaseUIs();
}
	
/// <summary>
/// Returns early until the controller exists. For each one-time product, an owned flag replaces the
/// price with the "gr_469" string; for example, beastPackPurchased = 1 shows that string on
/// beastPackPrice.
/// </summary>
public void UpdatePurchaseUIs()
	{
	if (m_StoreController == null)
	{
		return;
	}
	coins1Text.text = m_StoreController.products.WithID(kProductIDGemsPack).metadata.localizedPriceString;
	beastPackPrice.text = (PlayerPrefs.GetInt ("beastPackPurchased", 0) == 0) ? 
		m_StoreController.products.WithID(kProductID_beastpack).metadata.localizedPriceString : 
		Localizer.String ("gr_469");
	heroPackPrice.text = (PlayerPrefs.GetInt ("heroPackPurchased", 0) == 0) ? 
		m_StoreController.products.WithID(kProductID_survivorpack).metadata.localizedPriceString : 
		Localizer.String ("gr_469");
	noAdsPrice.text = (AdController.noAds == 0) ? 
		m_StoreController.products.WithID(kProductIDNoAds).metadata.localizedPriceString : 
		Localizer.String ("gr_469");
	// Both bundle labels show the same price.
	noAdsHeroPrice [0].text = noAdsHeroPrice [1].text = m_StoreController.products.WithID (kProductID_noads_heropack).metadata.localizedPriceString;
	// The bundle button shows only while the hero pack is unowned and interstitials are in use.
	noAdsHeroStoreButton.SetActive (PlayerPrefs.GetInt ("heroPackPurchased", 0) == 0 && AdController.Instance ().UsingInterstitials ());
	noAdsStoreButton.SetActive (ServerSideSettings.CurrentSettings ().UsePopupAds ());
	}

/// <summary>
/// Checks only the controller, not the extension provider, and returns an empty string before
/// initialization.
/// </summary>
public string GetPrice(string id)
{
	if (m_StoreController != null)
	{
		return m_StoreController.products.WithID(id).metadata.localizedPriceString;
	}
	return string.Empty;
}

public void OnInitializeFailed(InitializationFailureReason error)
{
	Util.Log("OnInitializeFailed InitializationFailureReason:" + error);
	// Only these four labels get the "---" placeholder.
	coins1Text.text = beastPackPrice.text = heroPackPrice.text = noAdsPrice.text = "---";
}

/// <summary>
/// Branches on the purchased id with ordinal comparison. Gems add 300 gems. No-ads calls
/// NoAdsPurchased. The bundle applies no-ads and also the survivor pack grant. Each pack sets its
/// owned flag and a selected head, then snaps the wheel to it. Any other id, including the
/// membership, goes to characterWheel.ProcessIAP unchanged.
/// </summary>
public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
{
	if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack, StringComparison.Ordinal))
	{
		Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		GameController.GetGems(300);
		// The "300" passed to the localized message matches the amount granted on the line above.
		ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, "300"));
	}
	else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, StringComparison.Ordinal))
	{
		Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		AdController.Instance().NoAdsPurchased();
		ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false));
		noAdsPrice.text = Localizer.String ("gr_469");
	}
	else if (String.Equals(args.purchasedProduct.definition.id, kProductID_noads_heropack, StringComparison.Ordinal))
	{
		Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		AdController.Instance().NoAdsPurchased();
		ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false));
		// Unlocks through the survivor pack id, so the bundle gives the same characters as buying
		// that pack.
		characterWheel.ProcessIAP(kProductID_survivorpack);
		noAdsHeroStoreButton.SetActive (false);
		noAdsHeroOfferWindow.SetActive (false);
		MenuStart.Instance.DoPostPopupStuff ();
		heroPackPrice.text = Localizer.String ("gr_469");
		noAdsPrice.text = Localizer.String ("gr_469");
		// This flag makes BuySurvivorPack and UpdatePurchaseUIs treat the hero pack as owned from
		// now on.
		PlayerPrefs.SetInt ("heroPackPurchased", 1);
		PlayerPrefs.SetString ("selectedHead", "vincent_head");
		// Runs after selectedHead is written, so the wheel snaps to the newly granted character.
		StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter ());
	}
	else if (String.Equals(args.purchasedProduct.definition.id, kProductID_survivorpack, StringComparison.Ordinal))
	{
		characterWheel.ProcessIAP(kProductID_survivorpack);
		heroPackPrice.text = Localizer.String ("gr_469");
		PlayerPrefs.SetInt ("heroPackPurchased", 1);
		PlayerPrefs.SetString ("selectedHead", "vincent_head");
		StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter ());
	}
	else if (String.Equals(args.purchasedProduct.definition.id, kProductID_beastpack, StringComparison.Ordinal))
	{
		characterWheel.ProcessIAP(kProductID_beastpack);
		beastPackPrice.text = Localizer.String ("gr_469");
		PlayerPrefs.SetInt ("beastPackPurchased", 1);
		PlayerPrefs.SetString ("selectedHead", "churchill_head");
		StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter ());
	}
	else
	{
		characterWheel.ProcessIAP(args.purchasedProduct.definition.id);
	}
	// These steps run for every product after its branch.
	GameController.Save();
	SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
	Dismiss();
	CurrencyUI.Instance().UpdateUI();
	var param = new Dictionary<string, object>() {{ "IAP_ID", args.purchasedProduct.definition.id }};
	AnalyticsManager.CustomEvent("MadeIAPPurchase", param);
	// Complete tells Unity Purchasing the purchase has been handled, so it is not delivered again.
	return PurchaseProcessingResult.Complete;
}

public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
{
	// Only logs the failure, using the store-specific id; the UI is left unchanged.
	Util.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
}
}
