using UnityEngine;

/// <summary>
/// The model of a clothing item, made by PrefabFactory and pooled. A worn item (combo) has one or more parts.
/// </summary>
public class Clothing : MonoBehaviour
{
	public enum Type { SHIRT, HEAD_ARMOR, MASK, BODY_ARMOR, LEG_ARMOR, SHOES, BACKPACK, COUNT }

	[System.Serializable]
	public class ClothingDescriptor
	{
		public string id;
	}

	[System.Serializable]
	public class ClothingComboDescriptor
	{
		public Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public float armorStat;
		public float speedStat;
		public ClothingDescriptor[] clothingParts;

		public static bool IsNullOrEmpty(ClothingComboDescriptor d)
		{
			return d == null || d.clothingParts == null || d.clothingParts.Length == 0;
		}
	}

	static readonly string[] typeNames = { "Shirt", "Helmet", "Mask", "Body Armor", "Leg Armor", "Shoes", "Backpack" };

	public ClothingComboDescriptor comboDescriptor;
	public Sprite thumbnailImg;
	[HideInInspector] public string prefabId;

	// An armour type (HEAD_ARMOR to SHOES), or BACKPACK as well when withBackpack.
	public static Type RandomArmorType(bool withBackpack)
	{
		return (Type)Random.Range((int)Type.HEAD_ARMOR, withBackpack ? (int)Type.COUNT : (int)Type.BACKPACK);
	}

	public static GameObject CreateWorldModelFromDescriptor(ClothingComboDescriptor d)
	{
		GameObject model = new GameObject(ClothingTypeToString(d.type));
		foreach (ClothingDescriptor part in d.clothingParts)
			PrefabFactory.Instance.CreateClothingPrefab(part.id).transform.SetParent(model.transform, false);
		return model;
	}

	public static string ClothingTypeToString(Type t)
	{
		return typeNames[(int)t];
	}

	// The catalogue entry's base stats, raised by its rarity; its parts, or the item itself.
	public static ClothingComboDescriptor Describe(string id)
	{
		PrefabFactory.Item e = PrefabFactory.Instance.ClothingItem(id);
		return new ClothingComboDescriptor
		{
			type = (Type)e.type, rarity = e.rarity, armorStat = e.armor * e.RarityScale, speedStat = e.speed * e.RarityScale,
			clothingParts = System.Array.ConvertAll(e.parts ?? new[] { id }, p => new ClothingDescriptor { id = p })
		};
	}

	public void Generate()
	{
		comboDescriptor = Describe(prefabId);
	}

	public void Recycle()
	{
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
