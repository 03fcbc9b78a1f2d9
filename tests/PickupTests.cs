/*
 * Runs weapon, clothing, ammo and crate pickups through this client as the room's master and
 * checks their set-up data, arena lists, built models, pickup results and the RPCs sent to other
 * players. xUnit makes a new test class object for each test, so the field initializer builds a
 * fresh match scene every time. Pickups build their model only once seen, so tests drop them in
 * front of or behind the cameras and run a frame. Joins are simulated with
 * PhotonNetwork.AnnouncePlayer, and PhotonNetwork.sentToOthers records each outgoing RPC with its
 * target, method, view ID and arguments.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Weapon, clothing and ammo pickups and loot crates, run by the master (this client).
public class PickupTests
{
	readonly MatchScene s = MatchScene.Build();
	static readonly Vector3 seen = new Vector3(0, 0, 5), unseen = new Vector3(0, 0, -20); // before / behind the cameras

	/// <summary>
	/// The local player's view ID, the picker ID that DoPickup and PickUp take.
	/// </summary>
	int Me => s.player.photonView.viewID;
	static void Frame() => EngineLoop.RunFrame(1 / 30f);
	/// <summary>
	/// Equips through the same RPC every client receives, using a serialized descriptor for the id.
	/// </summary>
	void Equip(string id) => s.player.photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, JsonUtility.ToJson(Weapon.Describe(id)), false);
	/// <summary>
	/// View IDs of the RPCs with this method sent to one player, in the order they were sent.
	/// </summary>
	static int[] SentTo(PhotonPlayer p, string method) =>
		PhotonNetwork.sentToOthers.Where(r => r.target == p && r.method == method).Select(r => r.viewID).ToArray();

	void Off(Component p)
	{
		// A pickup counts as off when every renderer and collider under it is disabled.
		Assert.DoesNotContain(p.GetComponentsInChildren<Renderer>(), r => r.enabled);
		Assert.DoesNotContain(p.GetComponentsInChildren<Collider>(), c => c.enabled);
	}

	[Fact]
	public void WeaponPickupsAreSetUpRegisteredBuiltWhenSeenAndPickedUp()
	{
		var made = new[] { WeaponPickup.CreateFromDescriptor(Weapon.Describe("shotgun")), WeaponPickup.CreateRandom(),
			WeaponPickup.CreateRandom(Rarity.RARE), WeaponPickup.CreateRandom(Rarity.UNCOMMON, Weapon.Type.HEAVY),
			WeaponPickup.CreateRandomForArMode(Rarity.COMMON), WeaponPickup.CreateLight(),
			WeaponPickup.CreateFromDescriptor(new Weapon.WeaponDescriptor { baseId = "none" }) };
		var fists = WeaponPickup.CreateDefault();
		// Each pickup's descriptor records its own view ID as worldCounterpartId.
		foreach (var p in made.Append(fists)) Assert.Equal(p.photonView.viewID, p.gunDescriptor.worldCounterpartId);
		// Default fists are kept apart from the other gun pickups in the arena.
		Assert.Equal(made, Arena.Current().gunPickups);
		Assert.Equal(new[] { fists }, Arena.Current().defaultGunPickups);
		Assert.Equal("fists", fists.gunDescriptor.baseId);
		Assert.Equal(Rarity.RARE, made[2].gunDescriptor.rarity);
		Assert.Equal((Rarity.UNCOMMON, Weapon.Type.HEAVY), (made[3].gunDescriptor.rarity, made[3].GetGunType()));
		var ar = made[4].gunDescriptor;
		// In AR mode a melee weapon comes as rare and any other type as common.
		Assert.Equal(ar.type == Weapon.Type.MELEE ? Rarity.RARE : Rarity.COMMON, ar.rarity);
		Assert.Equal(Weapon.Type.LIGHT, made[5].GetGunType());
		Off(fists);

		var gun = made[0];
		gun.Drop(unseen, Quaternion.identity);
		Frame();
		// Behind the cameras no model is built, and the "none" descriptor never gets one.
		Assert.Null(gun.GetComponentInChildren<Weapon>() ?? made[6].GetComponentInChildren<Weapon>());
		gun.Drop(seen, Quaternion.identity);
		Frame();
		var model = gun.GetComponentInChildren<Weapon>();
		Assert.Equal("GunParent", model.transform.parent.name);
		// A built pickup is named by gun type then base id.
		Assert.Equal("MEDIUM (shotgun)", gun.name);
		Assert.False(model.GetComponentInChildren<LaserPointer>(true).gameObject.activeSelf);
		Assert.False(model.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.False(gun.GetComponentInChildren<PickupVisibility>(true).gameObject.activeSelf);

		// Set up anew: the old model goes back to the pool and the new one replaces it.
		gun.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(Weapon.Describe("rifle")), false);
		Assert.Equal("HEAVY (rifle)", gun.name);
		Assert.Single(gun.GetComponentsInChildren<Weapon>());
		Assert.False(model.gameObject.activeSelf);

		// The pickup moves the rifle into the player's heavy slot and turns the pickup off.
		gun.DoPickup(Me);
		Assert.Equal("rifle", s.player.guns[Weapon.Type.HEAVY].baseId);
		Off(gun);
		s.player.guns.Clear();
		// A second pickup of the same object gives nothing.
		gun.DoPickup(Me); // hidden now and in no crate: nothing
		Assert.Empty(s.player.guns);

		// The master lacks the data: it gives a gun of its own, not the one the picker sent.
		var bare = PickupPool.Instance.NewWeaponPickup();
		bare.Drop(unseen, Quaternion.identity);
		// The picker's descriptor is ignored: the master sets the pickup up itself and gives that
		// gun.
		bare.photonView.RPC("PickUp", PhotonTargets.MasterClient, Me, JsonUtility.ToJson(Weapon.Describe("shotgun")));
		Assert.Equal(bare.gunDescriptor.baseId, s.player.guns[bare.GetGunType()].baseId);

		// Outside a room this client is not master, so every factory returns null.
		Scene.Begin("Client"); // not in a room, so not the master
		Assert.True(WeaponPickup.CreateDefault() == null && WeaponPickup.CreateRandom() == null && WeaponPickup.CreateLight() == null
			&& WeaponPickup.CreateFromDescriptor(Weapon.defaultDescriptor) == null && WeaponPickup.CreateRandomForArMode(Rarity.RARE) == null);
	}

	[Fact]
	public void ClothingPickupsAreSetUpBuiltWhenSeenAndPickedUp()
	{
		var any = ClothingPickup.CreateRandom();
		// A random item can be any type from head armour through backpack.
		Assert.InRange(any.GetClothingType(), Clothing.Type.HEAD_ARMOR, Clothing.Type.BACKPACK);
		var mask = ClothingPickup.CreateRandom(Rarity.RARE, Clothing.Type.MASK); // the rare mask is a set of two parts
		Assert.Equal(mask.photonView.viewID, mask.descriptor.worldCounterpartId);
		Assert.Equal(new[] { any, mask }, Arena.Current().clothingPickups);
		Assert.Equal(new[] { "gas_mask", "helmet_steel" }, mask.descriptor.clothingParts.Select(p => p.id));

		mask.Drop(seen, Quaternion.identity);
		Frame();
		Assert.Equal("Mask", mask.name);
		// Both parts of the rare mask are built under one ClothingParent child.
		Assert.Equal(2, mask.transform.Find("ClothingParent/Mask").GetComponentsInChildren<Clothing>().Length);

		mask.DoPickup(Me);
		Assert.Equal(Rarity.RARE, s.player.clothing[Clothing.Type.MASK].rarity);
		Off(mask);
		var bare = PickupPool.Instance.NewClothingPickup(); // the master lacks its data: it gives its own, not the picker's
		bare.Drop(unseen, Quaternion.identity);
		bare.photonView.RPC("PickUp", PhotonTargets.MasterClient, Me, JsonUtility.ToJson(mask.descriptor));
		Assert.Equal(bare.descriptor.rarity, s.player.clothing[bare.descriptor.type].rarity);
		// This rarity and type pair gives a pickup with no descriptor.
		Assert.Null(ClothingPickup.CreateRandom(Rarity.COMMON, Clothing.Type.SHIRT).descriptor);
		Scene.Begin("Client");
		Assert.Null(ClothingPickup.CreateRandom());
	}

	[Fact]
	public void LateJoinersGetThePickupsAndUnsetPickupsAreRepaired()
	{
		var set = new WorldPickup[] { WeaponPickup.CreateRandom(), ClothingPickup.CreateRandom(), AmmoPickup.Create(Weapon.Type.HEAVY, false) };
		var bare = PickupPool.Instance.NewWeaponPickup(); // never set up
		bare.Drop(new Vector3(10, 0, 0), Quaternion.identity);
		// Seeding the random generator makes the gun chosen for the unset pickup always LIGHT.
		Random.InitState(1);
		var bob = PhotonNetwork.AnnouncePlayer();
		// A new player is sent SetUp for each set pickup, in creation order.
		Assert.Equal(set.Select(p => p.photonView.viewID), SentTo(bob, "SetUp"));
		Assert.Equal(Weapon.Type.LIGHT, bare.GetGunType()); // set up on the join, with ammo of its type around it
		// The first AmmoPickup is the one in set; the rest were spread within 2 units of the
		// repaired gun.
		var spread = Object.FindObjectsOfType<AmmoPickup>().Skip(1).ToArray();
		Assert.NotEmpty(spread);
		Assert.All(spread, a => Assert.True(a.ammoType == Weapon.Type.LIGHT && Vector3.Distance(a.transform.position, bare.transform.position) < 2));

		var settings = ServerSideSettings.CurrentSettings();
		// With recovery on join off, a pickup without data stays without it.
		settings.lootSetupRecovery_onJoin = false;
		var lost = PickupPool.Instance.NewClothingPickup();
		PhotonNetwork.AnnouncePlayer();
		settings.lootSetupRecovery_onJoin = true;
		Assert.Null(lost.descriptor);

		// Seen without data: it asks the master (here), which recovers it where it lies.
		lost.Drop(seen, Quaternion.identity);
		Frame();
		Assert.NotNull(lost.descriptor);
		Assert.NotNull(lost.GetComponentInChildren<Clothing>());
		lost.photonView.RPC("RequestSetup", PhotonTargets.MasterClient, bob); // resent to the asker only
		// Skips the three SetUps sent on the join; the request adds one more, to bob alone.
		Assert.Equal(new[] { lost.photonView.viewID }, SentTo(bob, "SetUp").Skip(3));

		var unset = PickupPool.Instance.NewWeaponPickup();
		PhotonNetwork.LeaveRoom(); // a client asks the master
		// Registering a pickup with no data makes a client send RequestSetup to the master, with
		// itself as the asker.
		unset.RegisterWithPlayer(s.player);
		var ask = PhotonNetwork.sentToOthers.Last();
		Assert.Equal(("RequestSetup", PhotonTargets.MasterClient, unset.photonView.viewID), (ask.method, ask.targets, ask.viewID));
		Assert.Same(PhotonNetwork.player, ask.args[0]);
	}

	[Fact]
	public void CratesKeepContentsGiveEachAmmoOnceAndSpillAmmoOnlyWhenDroppedInSight()
	{
		var crate = CratePickup.Create();
		Frame();
		Off(crate);
		Assert.Contains(crate, Arena.Current().cratePickups);
		var knife = WeaponPickup.CreateFromDescriptor(Weapon.Describe("machete"));
		var smg = WeaponPickup.CreateFromDescriptor(Weapon.Describe("smg"));
		var ammo = new[] { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY }.Select(t => AmmoPickup.Create(t, true)).ToArray();
		foreach (var p in new WorldPickup[] { knife, ammo[0], ammo[1], ammo[2], knife })
			crate.photonView.RPC("AddPickup", PhotonTargets.All, p.photonView.viewID);
		Assert.Equal(4, crate.contents.Count);
		Assert.Equal(crate.photonView.viewID, knife.crateId);
		// A crate holding only melee weapons has no gun.
		Assert.False(crate.HasGun()); // melee only
		crate.photonView.RPC("AddPickup", PhotonTargets.All, smg.photonView.viewID);
		Assert.True(crate.HasGun());

		var dee = PhotonNetwork.AnnouncePlayer();
		// A joining player is sent one AddPickup per item, in content order.
		Assert.Equal(crate.contents.Select(p => (object)p.photonView.viewID),
			PhotonNetwork.sentToOthers.Where(r => r.target == dee && r.method == "AddPickup").Select(r => r.args[0]));

		Equip("smg");
		Equip("shotgun");
		crate.photonView.RPC("SetAmmo", PhotonTargets.All, true, true, true);
		crate.RegisterWithPlayer(s.player);
		crate.RegisterWithPlayer(s.player);
		// Each ammo type the player carries a gun for is given once, even on a second register. No
		// rifle is carried, so the heavy ammo stays in the crate.
		Assert.Equal(new[] { 0, 18, 8, 0 }, s.player.ammo);
		Assert.False(crate.lightAmmo || crate.mediumAmmo);
		Assert.True(crate.heavyAmmo); // no rifle carried, none asked
		Assert.Equal("18", s.Get<Text>("smgSlot/ammoText").text);
		// The slot shows the new count and a fill, checked to three decimal places.
		Assert.Equal(0.2f, s.Get<Image>("smgSlot/currentAmmo").fillAmount, 3);
		Assert.True(s.Get<Image>("smgSlot/moreAmmo").enabled);
		Assert.Contains(AudioSource.played, p => p.clip.name == "Gameplay_Pickup_SMG");
		// Each slot compares against the crate's gun of that kind, the knife standing in the
		// pistol slot.
		Assert.Same(smg, s.Get<WeaponSlot>("smgSlot").currentComparisonPickup);
		Assert.Same(knife, s.Get<WeaponSlot>("pistolSlot").currentComparisonPickup);

		// Picking the smg takes it out of the crate, resets its crateId to -1 and clears the
		// slot's comparison.
		smg.DoPickup(Me); // leaves the crate
		Assert.DoesNotContain(smg, crate.contents);
		Assert.Equal(-1, smg.crateId);
		Assert.Null(s.Get<WeaponSlot>("smgSlot").currentComparisonPickup);

		// A drop with the extra flag leaves the ammo off; a plain drop in sight shows the ammo at
		// the drop point.
		crate.Drop(seen, Quaternion.identity, true);
		Assert.All(ammo, Off);
		crate.Drop(seen, Quaternion.identity);
		Assert.All(ammo, a => Assert.True(a.GetComponent<Renderer>().enabled && a.transform.position == seen));
		Scene.Begin("Client");
		Assert.Null(CratePickup.Create());
	}

	[Fact]
	public void InArModeTheVisualIsBuiltAtOnceWithBoundsThatAreNeverCulled()
	{
		// AR mode builds the model when the pickup is made, not when it is seen, and its bounds
		// extents are over 1000, so it is never culled.
		MatchScene.Build(GameType.AR);
		var gun = WeaponPickup.CreateRandom(Rarity.COMMON, Weapon.Type.LIGHT);
		var model = gun.GetComponentInChildren<Weapon>();
		Assert.NotNull(model);
		Assert.True(model.GetComponent<Renderer>().bounds.extents.x > 1000);
	}
}
