using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : UnityEngine.MonoBehaviour
{
	public static Weapon.WeaponDescriptor defaultDescriptor;
	public static Weapon CreateFromDescriptor(Weapon.WeaponDescriptor d) { throw new NotImplementedException(); }
	public Weapon.WeaponDescriptor descriptor;
	public Sprite thumbnailImg;
	public void Generate() { throw new NotImplementedException(); }
	public void Recycle() { throw new NotImplementedException(); }
	public void HideClothingParts() { throw new NotImplementedException(); }
	public enum Type { MELEE, LIGHT, MEDIUM, HEAVY }
	[Serializable]
	public class WeaponDescriptor
	{
		public Weapon.Type type;
		public Rarity rarity;
		public int worldCounterpartId;
		public string baseId;
		public float damageStat;
		public float rateOfFireStat;
		public static bool IsNullOrEmpty(Weapon.WeaponDescriptor d) { throw new NotImplementedException(); }
	}
}
