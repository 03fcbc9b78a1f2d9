using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrefabFactory
{
	public static PrefabFactory Instance;
	public string GetClothingDescriptor(string prefabId) { throw new NotImplementedException(); }
	public string RandomArmorPrefabId(Rarity rarity, Clothing.Type type, bool a, bool b) { throw new NotImplementedException(); }
	public GameObject CreateClothingPrefab(string prefabId) { throw new NotImplementedException(); }
	public Material ItemMaterial(Material source) { throw new NotImplementedException(); }
	public string GetWeaponDescriptor(Rarity rarity) { throw new NotImplementedException(); }
	public string GetWeaponDescriptor(Rarity rarity, Weapon.Type type) { throw new NotImplementedException(); }
	public string RandomLightPrefabId() { throw new NotImplementedException(); }
	public GameObject CreateWeaponPrefab(string prefabId) { throw new NotImplementedException(); }
}
