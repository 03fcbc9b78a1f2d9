using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeammateList
{
	public static TeammateList Instance;
	public void Populate(List<NetworkedPlayer> teammates, Color[] iconColors, Color nameColor, Color deadColor) { throw new NotImplementedException(); }
}
