using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMap
{
	public static MiniMap Instance() { throw new NotImplementedException(); }
	public void SetTeammates(List<NetworkedPlayer> teammates, Color[] colors) { throw new NotImplementedException(); }
}
