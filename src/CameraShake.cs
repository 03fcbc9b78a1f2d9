using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : UnityEngine.MonoBehaviour
{
	public void Shake(float strength, float duration) { throw new NotImplementedException(); }
}
