using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuMatchOverMP : UnityEngine.MonoBehaviour
{
	public static MenuMatchOverMP Instance() { throw new NotImplementedException(); }
	public void PlayAgain(object unknown, bool flag) { throw new NotImplementedException(); }
	public void Populate(int a, int b) { throw new NotImplementedException(); }
}
