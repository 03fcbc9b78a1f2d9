using System;
using UnityEngine;

/// <summary>
/// The model of a weapon item, made by PrefabFactory and pooled; its descriptor says what it is.
/// </summary>
public class Weapon : MonoBehaviour
{
	public enum Type { MELEE, LIGHT, MEDIUM, HEAVY }

	[Serializable]
	public class WeaponDescriptor
	{
		public Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public string baseId;
		public float damageStat;
		public float rateOfFireStat;

		public static bool IsNullOrEmpty(WeaponDescriptor d)
		{
			return d == null || string.IsNullOrEmpty(d.baseId);
		}
	}

	// What a player holds without a gun: the catalogue's default (melee) weapon.
	public static WeaponDescriptor defaultDescriptor = Describe(PrefabFactory.Instance.DefaultWeaponId);

	public WeaponDescriptor descriptor;
	public Sprite thumbnailImg;
	[HideInInspector] public string prefabId;
	[SerializeField] private GameObject[] clothingParts = { }; // worn parts (hands), shown only on a player

	public static Weapon CreateFromDescriptor(WeaponDescriptor d)
	{
		if (WeaponDescriptor.IsNullOrEmpty(d) || PrefabFactory.Instance.WeaponItem(d.baseId) == null) return null;
		Weapon w = PrefabFactory.Instance.CreateWeaponPrefab(d.baseId).GetComponent<Weapon>();
		w.descriptor = d;
		return w;
	}

	// The catalogue entry's base stats, raised by its rarity.
	public static WeaponDescriptor Describe(string id)
	{
		PrefabFactory.Item e = PrefabFactory.Instance.WeaponItem(id);
		return new WeaponDescriptor { type = (Type)e.type, rarity = e.rarity, baseId = id, damageStat = e.damage * e.RarityScale, rateOfFireStat = e.rate * e.RarityScale };
	}

	public void Generate()
	{
		descriptor = Describe(prefabId);
	}

	public void Recycle()
	{
		ObjectPoolManager.DestroyPooled(gameObject);
	}

	public void HideClothingParts()
	{
		foreach (GameObject part in clothingParts) part.SetActive(false);
	}
}
