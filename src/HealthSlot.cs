using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthSlot : UnityEngine.MonoBehaviour
{
	public void Populate(int count) { throw new NotImplementedException(); }
	public void SetComparison(HealthPickup pickup) { throw new NotImplementedException(); }
}
