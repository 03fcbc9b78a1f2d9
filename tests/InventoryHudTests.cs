using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the local player carries and what is near it shows on the HUD's slots.
public class InventoryHudTests
{
	readonly MatchScene s = MatchScene.Build();

	public InventoryHudTests()
	{
		PlayerPrefs.DeleteAll();
		EngineLoop.RunFrame(1 / 30f);
	}

	static bool Played(string clip) => AudioSource.played.Exists(p => p.clip.name == clip);
	static string Json(string id) => JsonUtility.ToJson(Weapon.Describe(id));
	bool On(string path) => s.Get<Image>(path).enabled;
	void Equip(string id) => s.player.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, Json(id), false);

	[Fact]
	public void NearPickupsCompareInTheirSlotsAndSelectingOnePicksItUp()
	{
		Equip("smg_gold");
		var gun = WeaponPickup.CreateFromDescriptor(Weapon.Describe("smg"));
		var hat = ClothingPickup.CreateRandom(Rarity.COMMON, Clothing.Type.HEAD_ARMOR);
		gun.RegisterWithPlayer(s.player);
		hat.RegisterWithPlayer(s.player);

		var smg = s.Get<WeaponSlot>("smgSlot");
		Assert.Same(gun, smg.currentComparisonPickup);
		Assert.NotNull(s.Get<Image>("smgSlot/comparisonThumbnail").sprite);
		Assert.Equal(MatchScene.rarityColors[0], s.Get<Image>("smgSlot/comparisonBackgroundImage").color);
		Assert.True(On("smgSlot/damageStatImages1") && !On("smgSlot/damageStatImages0") && !On("smgSlot/damageStatImages2"));
		Assert.True(s.Get<Animator>("smgSlot").GetBool("Active"));
		Assert.Same(hat, s.Get<ClothingSlot>("headSlot").currentComparisonPickup);
		Assert.True(On("headSlot/armorStatImages0")); // nothing worn: better

		hat.DeregisterWithPlayer(s.player);
		Assert.Null(s.Get<ClothingSlot>("headSlot").currentComparisonPickup);
		Assert.False(s.Get<Animator>("headSlot").GetBool("Active"));

		smg.SelectComparedWeapon(gun);
		Assert.Equal("smg", s.player.guns[Weapon.Type.LIGHT].baseId);
		Assert.Null(smg.currentComparisonPickup);
	}

	[Fact]
	public void TheLatestNearPickupOfATypeIsComparedAndClearAllHidesEveryComparison()
	{
		var a = WeaponPickup.CreateFromDescriptor(Weapon.Describe("rifle"));
		var b = WeaponPickup.CreateFromDescriptor(Weapon.Describe("rifle_gold"));
		a.RegisterWithPlayer(s.player);
		b.RegisterWithPlayer(s.player);
		b.DeregisterWithPlayer(s.player);
		Assert.Same(a, s.Get<WeaponSlot>("rifleSlot").currentComparisonPickup);

		s.ui.ClearAllComparisons();
		Assert.Null(s.Get<WeaponSlot>("rifleSlot").currentComparisonPickup);
		Assert.False(s.Get<Animator>("rifleSlot").GetBool("Active"));
	}

	[Fact]
	public void EquippingFillsTheSlotCountsTheMissionAndSwitchesToTheGun()
	{
		var radial = s.Get<Animator>("rifleSlot/radialAnimator");
		radial.SetTrigger("Fill");
		Equip("rifle_gold");
		Assert.Equal(Weapon.Type.HEAVY, s.player.currentGun);
		Assert.NotNull(s.Get<Image>("rifleSlot/selectedThumbnail").sprite);
		Assert.Equal(MatchScene.rarityColors[2], s.Get<Image>("rifleSlot/backgroundImage").color);
		Assert.Equal(1, s.Get<CanvasGroup>("rifleSlot/flash").alpha);
		Assert.True(radial.GetCurrentAnimatorStateInfo(0).IsName("RadialEmpty"));
		Assert.True(Played("Gameplay_Equip_Weapon"));
		Assert.Equal(1, MissionsManager.Instance().Count(MissionGoal.EQUIP_RIFLE, Rarity.RARE));
		Assert.True(s.canvas.Find("rifleHighlight").gameObject.activeSelf);

		s.player.photonView.RPC("EquipClothingWithDescriptor", PhotonTargets.All, PrefabFactory.Instance.GetClothingDescriptor("helmet"));
		Assert.NotNull(s.Get<Image>("headSlot/selectedThumbnail").sprite);
		Assert.True(Played("Gameplay_Equip_Clothing"));
		Assert.Equal(1, MissionsManager.Instance().Count(MissionGoal.EQUIP_HEAD, Rarity.COMMON));
	}

	[Fact]
	public void TheDefaultMeleeGoesInThePistolSlotWithoutAMissionAndTheSameGunAgainDoesNotFlash()
	{
		s.player.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(Weapon.defaultDescriptor), true);
		Assert.NotNull(s.Get<Image>("pistolSlot/selectedThumbnail").sprite);
		Assert.True(s.canvas.Find("pistolHighlight").gameObject.activeSelf);
		Assert.Equal(0, MissionsManager.Instance().Count(MissionGoal.EQUIP_PISTOL, Rarity.COMMON));

		Equip("shotgun");
		s.Get<CanvasGroup>("shotgunSlot/flash").alpha = 0;
		Equip("shotgun");
		Assert.Equal(0, s.Get<CanvasGroup>("shotgunSlot/flash").alpha);
		Assert.Equal(1, MissionsManager.Instance().Count(MissionGoal.EQUIP_SHOTGUN, Rarity.COMMON));
	}

	[Fact]
	public void AmmoIsRefusedWithoutItsGunOrWhenFullAndABackpackAddsRoom()
	{
		Equip("rifle");
		s.player.GiveAmmo((int)Weapon.Type.LIGHT, 18, Vector3.zero, -1);
		Assert.True(On("smgSlot/noGunNoAmmo"));
		Assert.Equal(0, s.player.ammo[(int)Weapon.Type.LIGHT]);

		s.player.GiveAmmo((int)Weapon.Type.HEAVY, 50, Vector3.zero, -1);
		Assert.Equal(20, s.player.ammo[(int)Weapon.Type.HEAVY]);
		s.player.GiveAmmo((int)Weapon.Type.HEAVY, 5, Vector3.zero, -1);
		Assert.True(On("rifleSlot/fullAmmo"));

		s.player.photonView.RPC("EquipClothingWithDescriptor", PhotonTargets.All, PrefabFactory.Instance.GetClothingDescriptor("backpack"));
		s.player.GiveAmmo((int)Weapon.Type.HEAVY, 50, Vector3.zero, -1);
		Assert.Equal(30, s.player.ammo[(int)Weapon.Type.HEAVY]);
		Assert.True(s.canvas.Find("rifleSlot/ammoText_plus").gameObject.activeSelf);

		EngineLoop.Run(0.3f);
		Assert.False(On("rifleSlot/fullAmmo"));
	}

	[Fact]
	public void DryFireFlickersAndHealthPacksShowOnTheHealthSlot()
	{
		s.ui.DidDryFire(Weapon.Type.MEDIUM);
		Assert.True(On("shotgunSlot/dryFire"));
		EngineLoop.Run(0.3f);
		Assert.False(On("shotgunSlot/dryFire"));

		s.ui.UpdateHealthPacks(2, 5);
		s.ui.DidChangeHealthPickups(2);
		s.ui.SetHealthPickupComparison(new GameObject("Medkit").AddComponent<HealthPickup>());
		Assert.Equal("2/5", s.Get<Text>("healthText").text);
		Assert.Equal("2", s.Get<Text>("healthSlot/countText").text);
		Assert.Equal("+1", s.Get<Text>("healthSlot/comparisonText").text);
		s.ui.ClearAllComparisons();
		Assert.False(s.canvas.Find("healthSlot/comparison").gameObject.activeSelf);
	}
}
