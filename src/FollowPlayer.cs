using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowPlayer
{
	public static FollowPlayer Instance() { throw new NotImplementedException(); }
	public void SetPlayer(NetworkedPlayer player) { throw new NotImplementedException(); }
}
