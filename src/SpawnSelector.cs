using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnSelector
{
	public static SpawnSelector Instance;
	public void HideMarker(int index) { throw new NotImplementedException(); }
	public void SetMarker(int index, Vector3 position, Color color, string playerName) { throw new NotImplementedException(); }
	public void SetMainMarkerColor(Color color, string playerName) { throw new NotImplementedException(); }
}
