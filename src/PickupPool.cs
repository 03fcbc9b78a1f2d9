using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupPool
{
	public static PickupPool Instance;
	public ClothingPickup NewClothingPickup() { throw new NotImplementedException(); }
	public WeaponPickup NewWeaponPickup() { throw new NotImplementedException(); }
}
