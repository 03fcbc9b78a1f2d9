using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmmoPickup : WorldPickup
{
	public static AmmoPickup Create(Weapon.Type ammoType, bool flag) { throw new NotImplementedException(); }
}
