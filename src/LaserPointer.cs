using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserPointer : UnityEngine.MonoBehaviour
{
	public void Hide() { throw new NotImplementedException(); }
}
