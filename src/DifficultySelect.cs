/*
 * Persistent singleton difficulty picker. Show locks Hard below 1 trophy and Pro below 4.
 * SelectDifficulty stores the choice, then either replays through the death menu or logs an
 * analytics event and joins a random game.
 */
using UnityEngine;
using System.Collections.Generic;

public class DifficultySelect : MonoBehaviour {

	[SerializeField] private GameObject canvas;
	[SerializeField] private MenuMatchOverMP deathMenu;
	[SerializeField] private GameObject hardLockedButton;
	[SerializeField] private GameObject proLockedButton;

	private static DifficultySelect _instance;
	private bool inDM = false;

	void Awake() {
		DontDestroyOnLoad (this.gameObject);
		_instance = this;
	}
	
	public static DifficultySelect Instance() {
		return _instance;
	}

	public void Show(bool inDM) {
		SoundManager.PlayMenuSoundStatic(true);
		hardLockedButton.SetActive(TrophiesManager.trophyUnlocked < 1);
		proLockedButton.SetActive(TrophiesManager.trophyUnlocked < 4);
		// Remembered so SelectDifficulty knows which of its two paths to take.
		this.inDM = inDM;
		canvas.SetActive(true);
	}

	public void Hide() {
		canvas.SetActive(false);
	}

	public void SelectDifficulty (int difficulty) {
		// The button's int is cast straight to the Difficulty enum, so it must match an enum
		// value.
		GameController.difficulty = (Difficulty)difficulty;
		Hide();
		if(inDM) {
			deathMenu.PlayAgain(null, false);
		} else {
			SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1);
			Dictionary<string, object> values = new Dictionary<string, object>{{"matchNum",GameController.matchesRun}};
			AnalyticsManager.CustomEvent("InitiatedJoinMatch", values);
			NetworkManagerWiz.Instance().JoinRandomGame (false);
		}
	}
}
