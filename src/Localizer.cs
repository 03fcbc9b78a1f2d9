using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Localizer
{
	public static string String(string key, bool flag = false, params string[] replacements) { throw new NotImplementedException(); }
}
