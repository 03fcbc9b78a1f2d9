using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager
{
	public static TutorialManager Current() { throw new NotImplementedException(); }
	public void QuitTutorial(bool flag) { throw new NotImplementedException(); }
}
