using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EdgeMarkerController
{
	public static EdgeMarkerController Instance;
	public void SetUp(NetworkedPlayer player, int index, Color color) { throw new NotImplementedException(); }
}
