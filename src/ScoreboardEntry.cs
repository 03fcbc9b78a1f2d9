using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreboardEntry
{
	public PhotonPlayer player;
	public int aiPhotonViewId;
	public int team;
}
