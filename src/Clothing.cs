using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Clothing : UnityEngine.MonoBehaviour
{
	public static Clothing.Type RandomArmorType(bool flag) { throw new NotImplementedException(); }
	public static GameObject CreateWorldModelFromDescriptor(Clothing.ClothingComboDescriptor d) { throw new NotImplementedException(); }
	public static string ClothingTypeToString(Clothing.Type t) { throw new NotImplementedException(); }
	public Clothing.ClothingComboDescriptor comboDescriptor;
	public Sprite thumbnailImg;
	public void Generate() { throw new NotImplementedException(); }
	public void Recycle() { throw new NotImplementedException(); }
	public enum Type { SHIRT, HEAD_ARMOR, MASK, BODY_ARMOR, LEG_ARMOR, SHOES, BACKPACK, COUNT }
	[Serializable]
	public class ClothingDescriptor
	{
		public string id;
	}
	[Serializable]
	public class ClothingComboDescriptor
	{
		public Clothing.Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public float armorStat;
		public float speedStat;
		public Clothing.ClothingDescriptor[] clothingParts;
		public static bool IsNullOrEmpty(Clothing.ClothingComboDescriptor d) { throw new NotImplementedException(); }
	}
}
