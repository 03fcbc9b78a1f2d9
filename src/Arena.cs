using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Arena
{
	public static Arena Current() { throw new NotImplementedException(); }
	public void RegisterClothingPickup(ClothingPickup p) { throw new NotImplementedException(); }
	public void RegisterCratePickup(CratePickup p) { throw new NotImplementedException(); }
	public void RegisterGunPickup(WeaponPickup p) { throw new NotImplementedException(); }
	public void RegisterDefaultGunPickup(WeaponPickup p) { throw new NotImplementedException(); }
}
