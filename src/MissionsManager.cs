using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionsManager
{
	public static MissionsManager Instance() { throw new NotImplementedException(); }
	public void EquippedItem(MissionGoal goal, Rarity rarity, int worldCounterpartId) { throw new NotImplementedException(); }
}
