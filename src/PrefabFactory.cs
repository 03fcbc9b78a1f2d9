using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Makes the items that can drop, from the catalogue shipped in Resources/Items.json: descriptors (JSON)
/// of generated items, random picks, and the pooled item models (placeholder art, blank thumbnail).
/// </summary>
public class PrefabFactory
{
	[Serializable]
	public class Item
	{
		public string id, model;
		public int type;
		public Rarity rarity;
		public float damage, rate, armor, speed;
		public string[] parts; // a set of other items (a combo): it has no model of its own

		public float RarityScale
		{
			get
			{
				return 1 + .25f * (int)rarity;
			}
		}
	}

	[Serializable]
	class Catalogue
	{
		public string defaultWeapon;
		public Item[] weapons, clothing;
	}

	public static PrefabFactory Instance = new PrefabFactory();
	readonly Catalogue catalogue = JsonUtility.FromJson<Catalogue>(Resources.Load<TextAsset>("Items").text);
	readonly Material itemMaterial = new Material("Items");
	readonly Sprite blank = new Sprite();

	public string DefaultWeaponId
	{
		get
		{
			return catalogue.defaultWeapon;
		}
	}

	public Item WeaponItem(string id)
	{
		return Array.Find(catalogue.weapons, e => e.id == id);
	}

	public Item ClothingItem(string id)
	{
		return Array.Find(catalogue.clothing, e => e.id == id);
	}

	public string GetWeaponDescriptor(Rarity rarity)
	{
		return WeaponJson(RandomId(catalogue.weapons, rarity, -1, true, true));
	}

	public string GetWeaponDescriptor(Rarity rarity, Weapon.Type type)
	{
		return WeaponJson(RandomId(catalogue.weapons, rarity, (int)type, true, true));
	}

	public string RandomLightPrefabId()
	{
		return RandomId(catalogue.weapons, Rarity.COUNT, (int)Weapon.Type.LIGHT, true, true);
	}

	public string GetClothingDescriptor(string prefabId)
	{
		return prefabId == null ? null : JsonUtility.ToJson(Clothing.Describe(prefabId));
	}

	// anyRarity: any rarity of the type when the catalogue has none of this one; combos: sets of parts allowed.
	public string RandomArmorPrefabId(Rarity rarity, Clothing.Type type, bool anyRarity, bool combos)
	{
		return RandomId(catalogue.clothing, rarity, (int)type, anyRarity, combos);
	}

	string WeaponJson(string id)
	{
		return id == null ? null : JsonUtility.ToJson(Weapon.Describe(id));
	}

	// Rarity.COUNT and type -1 stand for any. The default weapon never drops.
	string RandomId(Item[] items, Rarity rarity, int type, bool anyRarity, bool combos)
	{
		Item[] found = Array.FindAll(items, e => e.id != catalogue.defaultWeapon && (type < 0 || e.type == type)
			&& (rarity == Rarity.COUNT || e.rarity == rarity) && (combos || e.parts == null));
		if (found.Length == 0) return anyRarity && rarity != Rarity.COUNT ? RandomId(items, Rarity.COUNT, type, false, combos) : null;
		return found[Random.Range(0, found.Length)].id;
	}

	public GameObject CreateWeaponPrefab(string prefabId)
	{
		Weapon w = Create(WeaponItem(prefabId)).GetComponent<Weapon>();
		w.prefabId = prefabId;
		w.thumbnailImg = blank;
		return w.gameObject;
	}

	public GameObject CreateClothingPrefab(string prefabId)
	{
		Clothing c = Create(ClothingItem(prefabId)).GetComponent<Clothing>();
		c.prefabId = prefabId;
		c.thumbnailImg = blank;
		return c.gameObject;
	}

	GameObject Create(Item e)
	{
		return ObjectPoolManager.CreatePooled(Resources.Load<GameObject>("Prefabs/" + e.model), Vector3.zero, Quaternion.identity);
	}

	// Every item draws with the one shared (atlas) material, whatever it had.
	public Material ItemMaterial(Material source)
	{
		return itemMaterial;
	}
}
