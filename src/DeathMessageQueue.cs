using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathMessageQueue : UnityEngine.MonoBehaviour
{
	public void Enqueue(string killerName, string killeeName) { throw new NotImplementedException(); }
	public void EnqueueBoundsDeath(string playerName) { throw new NotImplementedException(); }
}
