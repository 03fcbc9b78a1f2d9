using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager
{
	public static void PlaySound2D(GameSound sound, float volume = 1) { throw new NotImplementedException(); }
	public static void PlaySoundAt(GameSound sound, Vector3 position, float volume) { throw new NotImplementedException(); }
	public static void PlayMenuSoundStatic(bool flag) { throw new NotImplementedException(); }
	public static void StopMenuMusic() { throw new NotImplementedException(); }
}
