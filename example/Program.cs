using System;
using UnityEngine;

/// <summary>The start: loads the menu scene, then the match scene, each running a few seconds of frames; the game's log goes to the console.</summary>
public static class Program
{
	public static void Main()
	{
		Console.WriteLine("== Menu scene");
		MenuScene.Build();
		EngineLoop.Run(3);
		Console.WriteLine("== Match scene");
		MatchScene.Build();
		EngineLoop.Run(3);
		Console.WriteLine("== {0} frames, {1:F1} s of game time", Time.frameCount, Time.time);
	}
}
