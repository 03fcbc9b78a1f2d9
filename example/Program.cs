using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The start: loads the menu scene, then the match scene (its countdown, start and end, shown each second), each running seconds of frames; the game's log goes to the console.</summary>
public static class Program
{
	public static void Main()
	{
		Console.WriteLine("== Menu scene");
		var menu = MenuScene.Build();
		EngineLoop.Run(3);
		Console.WriteLine("-- launch {0}: rate-us prompt shown {1}, {2} coins, {3} gems", PlayerPrefs.GetInt("gameLaunchesRateUs"),
			menu.rateUs.transform.Find("Prompt").gameObject.activeSelf, GameController.numCoins, GameController.numGems);
		Console.WriteLine("== Match scene");
		var match = MatchScene.Build();
		for (int second = 1; second <= 14; second++)
		{
			EngineLoop.Run(1);
			Console.WriteLine("-- {0} s: countdown {1}, started {2}, ended {3}, {4}, match over {5}", second, match.Get<Text>("countDownTimer").text,
				match.match.MatchStarted(), match.match.GameHasEnded(), match.Get<Text>("playerCountRemaining").text,
				match.matchOver.gameObject.activeSelf ? match.Get<Text>("MatchOverMenu/placeText").text + match.Get<Text>("MatchOverMenu/totalText").text : "no");
		}
		Console.WriteLine("== {0} frames, {1:F1} s of game time", Time.frameCount, Time.time);
	}
}
