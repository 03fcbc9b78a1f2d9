/*
 * Runs the in-match HUD for a Photon game. It covers the pre-match countdown panel, spectating
 * living teammates after death, inventory and ammo slots, kill and message feeds, the dinosaur
 * mount button, and deciding when the match is over. Other code reaches it through the static
 * Instance(), which Awake sets. Match end is detected on one of two paths, and a guard lets only
 * one of them act. EvaluateGameState reads a per-player state dictionary when the server setting
 * alternateGameEndMethod is on and the game type is not AR. Otherwise RefreshPlayerList reads
 * scoreboard entries. Both paths cache the last counts seen in a room, and OnConnectionFail
 * reports those counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : Photon.PunBehaviour
{
    /// <summary>
    /// Reset to Time.time in Awake, and again by UpdateCountdownTimer each time the countdown value
    /// drops, so it holds the time of the most recent tick.
    /// </summary>
    public static float lastMatchmakingChange = 0;

    [SerializeField]
	CanvasGroup spectateGroup;
	[SerializeField]
	Text spectateText;
	[SerializeField]
	GameObject[] spectateButtons;

	// UI
	[SerializeField]
	GameObject gameplayUI;
	[SerializeField]
	GameObject gameUI;
    [SerializeField]
	GameObject connectionFailureObj;

	[SerializeField]
	GameObject badPingObj;

	// Messaging
	[SerializeField]
	Text playerCountRemaining;

	// XP
	[SerializeField]
	Image xpBarFill;
	[SerializeField]
	Text nextLevelText;
	/// <summary>
	/// Set to 0 in Start; ChangeLevelText writes it into nextLevelText.
	/// </summary>
	int xpLevel;
	[SerializeField]
	Animator xpBarAnimator;

	// Kill report in corner
	[SerializeField]
	Text killReportProto;
	const float killReportDuration = 2.0f;
	const float killReportSpacing = 40.0f;
	/// <summary>
	/// Besides its name, EvaluateGameState uses this as the 10-second wait after match start before
	/// it may declare the game over.
	/// </summary>
	const float killReportSpeed = 10.0f;

	// Start panel
	[SerializeField]
	GameObject startPanel;
	[SerializeField]
	Image startProgressBar;
	[SerializeField]
	Text countDownTimer;
	[SerializeField]
	GameObject countDown;

	[SerializeField]
	RectTransform mapScale;

	[SerializeField]
	RectTransform clouds;

	[SerializeField]
	GameObject solosImage;
	[SerializeField]
	GameObject duosImage;

	[SerializeField]
	CanvasGroup whiteOut;

	[SerializeField]
	GameObject battleHeader;

    [SerializeField]
    AnimationCurve progressCurve;

	[SerializeField]
	GameObject onlineLoadingMessage;

	[SerializeField]
	GameObject offlineLoadingMessage;

	// Cover screen stuff
	[SerializeField]
	CanvasGroup screenCover;

	// Inventory
	[SerializeField]
	WeaponSlot pistolSlot;
	[SerializeField]
	WeaponSlot smgSlot;
	[SerializeField]
	WeaponSlot shotgunSlot;
	[SerializeField]
	WeaponSlot rifleSlot;
	[SerializeField]
	ClothingSlot headSlot;
	[SerializeField]
	ClothingSlot faceSlot;
	[SerializeField]
	ClothingSlot bodySlot;
	[SerializeField]
	ClothingSlot legSlot;
	[SerializeField]
	ClothingSlot footSlot;
	[SerializeField]
	HealthSlot healthSlot;
	[SerializeField]
	GameObject pistolHighlight;
	[SerializeField]
	GameObject smgHighlight;
	[SerializeField]
	GameObject shotgunHighlight;
	[SerializeField]
	GameObject rifleHighlight;
	[SerializeField]
	ClothingSlot backpackSlot;
	[SerializeField]
	DeathMessageQueue deathMessageQueue;
	[SerializeField]
	Text healthText;
	[SerializeField]
	Text grenadeText;
	[SerializeField]
	MessageQueue messageQueue;

	[SerializeField]
	Animator miniMapAnimator;

	// Gameplay UI stuff to be turned off for spectating
    [SerializeField]
	CanvasGroup gameplayGroup;

	// Dino
	[SerializeField]
	Image dinoAttackButton;
	[SerializeField]
	Image attackOriginUI;
	[SerializeField]
	Image attackOriginUArrows;
	[SerializeField]
	Animator dinoButtonAnimator;
	/// <summary>
	/// Nearby dinosaur recorded by SetDinoPrompt; OnDinoButtonPressed asks it to mount the local
	/// player.
	/// </summary>
	WorldDinosaur promptDino;

	[HideInInspector]
	Color teammateNameColor = new Color32(204, 255, 255, 255);
	[HideInInspector]
	Color teammateDeadColor = Color.grey;

	int lastSeconds = -1;
    bool first = true;
    /// <summary>
    /// Lowest whole countdown second that has beeped so far. It starts high so the first value at
    /// or under 10 beeps, and it is only ever lowered, so each second beeps once.
    /// </summary>
    int lastTimeInt = 1000;

    /// <summary>
    /// Assigned in Awake; when several instances exist, the last one to wake is returned.
    /// </summary>
    static UIManager instance;
    NetworkedPlayer curSpectateMate;
    /// <summary>
    /// Stored by reference from Spectate(List), so later changes the caller makes to the list are
    /// seen here. It stays null until spectating starts, and Update skips its checks while null.
    /// </summary>
    List<NetworkedPlayer> spectateMates;
	/// <summary>
	/// Time at which Update next recounts living teammates; this keeps that scan to once per
	/// second.
	/// </summary>
	float nextButtonCheck = 0.0f;
    /// <summary>
    /// Scratch list refilled on each SpectatePrev/SpectateNext call to avoid a new allocation per
    /// call.
    /// </summary>
    List<NetworkedPlayer> livingTeammates = new List<NetworkedPlayer>();

    public static UIManager Instance()
    {
        return instance;
    }

    /// <summary>
    /// Indexed by a teammate's position in the team list; any index past the end falls back to grey
    /// wherever it is used.
    /// </summary>
    [SerializeField]
    Color[] teammateIconColors;
    /// <summary>
    /// Countdown value from the previous UpdateCountdownTimer call, used to detect that time moved
    /// down.
    /// </summary>
    float lastTime = 0;
    /// <summary>
    /// Set once the countdown has stopped the menu music, so HideStartPanel does not stop it a
    /// second time.
    /// </summary>
    bool stoppedMusic = false;

	public void HideTeamSpawn(int index)
	{
		SpawnSelector.Instance.HideMarker(index);
	}
	public void ShowTeamSpawn(int index, Vector3 position, string playerName)
	{
		// Marker color follows the same index-to-color rule as the teammate icons, so a teammate's
		// spawn marker matches their HUD color.
		SpawnSelector.Instance.SetMarker(index, position, index < teammateIconColors.Length ? teammateIconColors[index] : Color.grey, playerName);
	}

    /// <summary>
    /// Requires that Spectate(List) has already set spectateMates. The current target's index among
    /// living mates is found and the previous one, wrapping, is spectated. Example: 3 living with
    /// the current at index 0 gives (0-1+3)%3 = 2. If the current target is null or dead, the test
    /// passes at i=0 and the last living mate is chosen. With no living mates, nothing changes.
    /// </summary>
    public void SpectatePrev()
    {
		livingTeammates.Clear();
		for (int i = 0; i < spectateMates.Count; ++i)
		{
			if (spectateMates[i] != null && spectateMates[i].IsAlive()) livingTeammates.Add(spectateMates[i]);
		}

		for (int i = 0; i < livingTeammates.Count; ++i)
        {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate)
            {
                Spectate(livingTeammates[((i - 1) + livingTeammates.Count) % livingTeammates.Count]);
                break;
            }
        }
    }

    /// <summary>
    /// Mirror of SpectatePrev, stepping forward. Example: 3 living with the current at index 2
    /// gives (2+1+3)%3 = 0. When the current target is dead, i=0 matches, so index 1 is chosen, or
    /// index 0 when only one mate lives.
    /// </summary>
    public void SpectateNext()
    {
		livingTeammates.Clear();
		for (int i = 0; i < spectateMates.Count; ++i)
		{
			if (spectateMates[i] != null && spectateMates[i].IsAlive()) livingTeammates.Add(spectateMates[i]);
		}

        for (int i = 0; i < livingTeammates.Count; ++i)
        {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate)
            {
                Spectate(livingTeammates[((i + 1) + livingTeammates.Count) % livingTeammates.Count]);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the gameplay HUD and starts following the first non-null living teammate in list
    /// order. If none is alive, the spectate group is not shown, but spectateMates is still stored
    /// so Update can retry.
    /// </summary>
    public void Spectate(List<NetworkedPlayer> teammates)
    {
		gameplayGroup.alpha = 0f;
		gameplayGroup.gameObject.SetActive(false);

        spectateMates = teammates;

        for (int i = 0; i < teammates.Count; ++i)
        {
            if (teammates[i] != null && teammates[i].IsAlive())
            {
                Spectate(teammates[i]);
                break;
            }
        }
    }

    /// <summary>
    /// For AI players, an RPC to all clients marks them as spectated. The camera follow target and
    /// the networked observer are then both moved to this player. The cycle buttons are only hidden
    /// here when one or fewer mates live; Update is what turns them back on.
    /// </summary>
    public void Spectate(NetworkedPlayer player)
    {
		if (player == null)
		{
			return;
		}
        if (player is AIPlayer && player.photonView != null)
        {
            player.photonView.RPC("MarkSpectated", PhotonTargets.All);
        }
        curSpectateMate = player;
        FollowPlayer.Instance().SetPlayer(player);
        NetworkedPlayer.SetObserver(player);

		spectateGroup.alpha = 1f;
		spectateGroup.gameObject.SetActive(true);

		int living = 0;
		foreach (var mate in spectateMates)
		{
			if (mate != null && mate.IsAlive()) living++;
		}
		if (living <= 1)
		{
			foreach (var thing in spectateButtons) thing.SetActive(false);
		}
    }

	/// <summary>
	/// Once per second, the spectate buttons are shown only when more than one teammate lives. If
	/// the current target died and anyone is still alive, SpectateNext moves the view on.
	/// </summary>
	void Update()
	{
		if (spectateMates != null && Time.time > nextButtonCheck)
		{
			int living = 0;
			foreach (var mate in spectateMates)
			{
				if (mate != null && mate.IsAlive()) living++;
			}
			if (living <= 1)
			{
				foreach (var thing in spectateButtons) thing.SetActive(false);
			}
			else
			{
				foreach (var thing in spectateButtons) thing.SetActive(true);
			}


			if (curSpectateMate == null || !curSpectateMate.IsAlive())
			{
                if (living > 0 )
    				SpectateNext();
			}
			nextButtonCheck = Time.time + 1.0f;
		}
	}

    /////////
    // Game
    public void PopulateTeammateUI(List<NetworkedPlayer>  teammates)
    {
        if (MatchManager.Instance().gameType == GameType.FFA)
        {
            return;
        }
        if (TeammateList.Instance != null)
        {
			TeammateList.Instance.Populate(teammates, teammateIconColors, teammateNameColor, teammateDeadColor);
        }
        for (int i = 0; i < teammates.Count; ++i)
		{
			if (teammates[i] != null)
			{
				teammates[i].GetComponentInChildren<HealthBar>().MarkAsTeamMember(i + 1, i < teammateIconColors.Length ? teammateIconColors[i] : Color.grey);

				// Only the local player's own entry recolors the main spawn marker and sets its
				// name.
				if (teammates[i] == NetworkedPlayer.myPlayer)
				{
					SpawnSelector.Instance.SetMainMarkerColor(i < teammateIconColors.Length ? teammateIconColors[i] : Color.grey, NetworkedPlayer.myPlayer.name);
				}

				EdgeMarkerController.Instance.SetUp(teammates[i], i, i < teammateIconColors.Length ? teammateIconColors[i] : Color.grey);
			}
        }
        MiniMap.Instance().SetTeammates(teammates, teammateIconColors);
    }

    /// <summary>
    /// Only plays the switch sound; the minimap animation itself is triggered by ShowMiniMap.
    /// </summary>
    public void ShowHideMiniMap()
    {
		SoundManager.PlaySound2D(GameSound.Menu_Switch);
    }

    public void ShowGameplayUI()
    {
        gameplayUI.SetActive(true);
        ShowGameUI();
    }

    public void HideGameplayUI()
    {
        gameplayUI.SetActive(false);
        HideGameUI();
    }

    /// <summary>
    /// gameUI is null-checked here, unlike gameplayUI in the two methods above.
    /// </summary>
    public void ShowGameUI()
    {
        if (gameUI != null)
            gameUI.SetActive(true);
    }

    public void HideGameUI()
    {
        if (gameUI != null)
            gameUI.SetActive(false);
    }

    /// <summary>
    /// The failure notice is suppressed during a tutorial. The match-over screen is filled from
    /// cached counts, because live counts may no longer be available after disconnecting: player
    /// counts for FFA and AR, team counts otherwise. The match ends after 5 seconds.
    /// </summary>
    public void OnConnectionFail()
    {
		if (TutorialManager.Current() == null)
		{
			connectionFailureObj.SetActive(true);
		}

		if (MatchManager.Instance().gameType == GameType.FFA || MatchManager.Instance().gameType == GameType.AR)
		{
			MenuMatchOverMP.Instance().Populate(_lastValidRem, _lastValidTot);
		}
		else
		{
			MenuMatchOverMP.Instance().Populate(_lastValidRemT, _lastValidTotT);
		}

        StartCoroutine(WaitThenQuit(5f));
        
    }

	private IEnumerator WaitThenQuit(float waitTime)
    {
    	yield return new WaitForSeconds(waitTime);
		DebugCanvas.LogFormat("UIManager WaitThenQuit");

    	MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// The warning shows only once the local player has spawned and ping exceeds 350; every other
    /// case hides it. In a tutorial the call returns early, leaving the object as it was.
    /// </summary>
    public void ShowHidePingWarning(int ping)
    {
		if (badPingObj == null || TutorialManager.Current() != null)
		{
			return;
		}
        if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned && ping > 350)
        {
            badPingObj.SetActive(true);
        }
        else
        {
            badPingObj.SetActive(false);
        }
    }

    /// <summary>
    /// time is seconds remaining and totalTime the full length. The bar follows progressCurve over
    /// the part of the countdown before its last 10 seconds. Example: totalTime 60 and time 35 give
    /// 1-(25/50) = 0.5. Clouds slide linearly from 0 to 300 units up-left over the whole countdown;
    /// time 30 of 60 gives (-150, 150). A non-positive totalTime jumps straight to a full bar with
    /// the clouds fully out.
    /// </summary>
    public void UpdateCountdownTimer(float time, float totalTime)
    {
		if (time < lastTime)
		{
			lastMatchmakingChange = Time.time;
		}
		lastTime = time;
		if (startProgressBar == null)
		{
			return;
		}
		if (clouds == null)
		{
			return;
		}
		if (totalTime <= 0)
		{
			startProgressBar.fillAmount = 1.0f;
			clouds.anchoredPosition = new Vector2(-550, 550);
		}
		else
		{
			startProgressBar.fillAmount = progressCurve.Evaluate(1.0f - (time - 10) / (totalTime - 10));
			float scale = Mathf.Lerp(0.5f, 1.1f, startProgressBar.fillAmount);
			float max = Mathf.Lerp(0f, 300, 1.0f - (time / totalTime));
			clouds.localPosition = new Vector2(-1 * max, max);
		}

        // Rounding up means 9.2 seconds displays as 10. From 10 down the bar is forced full and
        // the numeric countdown is visible.
        int timeInt = Mathf.CeilToInt(time);
		if (timeInt <= 10)
		{
			startProgressBar.fillAmount = 1.0f;
			countDown.SetActive(true);
			countDownTimer.text = timeInt.ToString();

			// Beeps once per new lower second and never at 0. Menu music stops the first time a
			// beep happens at 7 or below.
			if (timeInt < lastTimeInt && timeInt != 0)
			{
				SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep);
				lastTimeInt = timeInt;

				if (!stoppedMusic && timeInt <= 7)
				{
					SoundManager.StopMenuMusic();
					stoppedMusic = true;
				}
			}
		}
		else
		{
			countDown.SetActive(false);
		}
    }

    /// <summary>
    /// Returns if the panel is already hidden, so the match-start effects below run once per
    /// showing. stoppedMusic is cleared so a later countdown can stop music again. The bar and
    /// clouds are reset to their starting positions.
    /// </summary>
    public void HideStartPanel()
    {
		if (startPanel == null || !startPanel.gameObject.activeSelf)
			return;

		startPanel.gameObject.SetActive(false);

		if (!stoppedMusic)
			SoundManager.StopMenuMusic();
		stoppedMusic = false;

		whiteOut.alpha = 0.0f;
		battleHeader.SetActive(true);

		SoundManager.PlaySound2D(GameSound.Gameplay_StartStinger, 0.1f);

		AnalyticsManager.CustomEvent("StartedMatch", null);

		if (startProgressBar != null)
		{
			startProgressBar.fillAmount = 0.0f;
		}
		if (clouds != null)
		{
			clouds.anchoredPosition = new Vector2(0, 0);
		}
    }

    /// <summary>
    /// instance is set here rather than in Start, so other components' Start methods can already
    /// use Instance().
    /// </summary>
    void Awake()
    {
		lastMatchmakingChange = Time.time;
        instance = this;
        startPanel.SetActive(true);
    }

    void Start()
    {
        // The canvas renders through the camera under the object tagged UICamera; this throws if
        // no such object exists.
        Camera uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();
        Canvas canvas = this.GetComponentInChildren<Canvas>();
        canvas.worldCamera = uiCamera;


        SoundManager.PlaySound2D(GameSound.Menu_TitleShotgun, 1);


        xpLevel = 0;

		// Only the loading message matching the current network mode stays visible.
		if (NetworkManagerWiz.IsInOfflineMode())
		{
			onlineLoadingMessage.SetActive(false);
		}
		else
		{
			offlineLoadingMessage.SetActive(false);
		}

		// The solos/duos badge mirrors whichever mode object is active on the start menu.
		if (solosImage != null)
			solosImage.SetActive(MenuStart.Instance.solosObj.activeSelf);
		if (duosImage != null)
			duosImage.SetActive(MenuStart.Instance.duosObj.activeSelf);
    }

	public class TopDog
	{
		public PhotonPlayer photonPlayer;
		public int aiPhotonViewId;
	}
	NetworkedPlayer topDogPlayer;
	PhotonPlayer topDogOwner;
	int topDogAiPhotonViewId;

    public void ChangeLevelText()
    {
        nextLevelText.text = xpLevel.ToString();
    }

	/// <summary>
	/// Distinct non-negative team ids with at least one spawned player, rebuilt on each
	/// EvaluateGameState call.
	/// </summary>
	List<int> _totalTeams = new List<int>();
	/// <summary>
	/// Distinct team ids that still have a spawned, living player with a non-null key.
	/// </summary>
	List<int> _remainingTeams = new List<int>();
	float _matchStartTime = 0;
	/// <summary>
	/// Last remaining/total player counts and remaining/total team counts seen while in a room.
	/// Because they are only written while in a room, a disconnect keeps the final in-room values
	/// for OnConnectionFail.
	/// </summary>
	int _lastValidRem = 0, _lastValidTot = 0, _lastValidRemT = 0, _lastValidTotT = 0;
	/// <summary>
	/// Exits unless the alternate end method is on and the mode is not AR. Until the match starts,
	/// _matchStartTime keeps being overwritten, so it ends up as the time of the last call before
	/// start.
	/// </summary>
	public void EvaluateGameState(Dictionary<NetworkedPlayer, MatchManager.PlayerState> state)
	{
		if (MatchManager.Instance().gameType == GameType.AR || !ServerSideSettings.CurrentSettings().alternateGameEndMethod)
		{
			return;
		}

		if (!MatchManager.Instance().MatchStarted())
		{
			_matchStartTime = Time.time;
			Util.LogFormat("MatchStartTime is {0}", _matchStartTime);
		}

		_totalTeams.Clear();
		_remainingTeams.Clear();
		int total = 0, remaining = 0;
		// Example: A (team 0, alive), B (team 0, dead) and C (team 1, alive), all spawned, give 2
		// total teams, 2 remaining teams, 3 total players and 2 remaining. A negative teamId
		// counts as a player but never as a team. A null key counts toward total but not
		// remaining.
		foreach (KeyValuePair<NetworkedPlayer, MatchManager.PlayerState> entry in state)
		{
			if (entry.Value.teamId >= 0)
			{
				if (entry.Value.hasSpawned && !_totalTeams.Contains(entry.Value.teamId))
				{
					_totalTeams.Add(entry.Value.teamId);
				}

				if (entry.Key != null && entry.Value.hasSpawned && !entry.Value.isDead && !_remainingTeams.Contains(entry.Value.teamId))
				{
					_remainingTeams.Add(entry.Value.teamId);
				}
			}

			if (entry.Value.hasSpawned)
			{
				total++;

				if (entry.Key != null && !entry.Value.isDead)
				{
					remaining++;
				}
			}
		}
		// Without the counter text the method stops here, before the cached counts are updated or
		// any end check runs.
		if (playerCountRemaining == null)
		{
			return;
		}
		playerCountRemaining.text = Localizer.String("gr_53", true, new string[] { remaining.ToString() });

		Util.LogFormat("***Evaluated game state with {0} total teams, {1} remaining teams, {2} total players, {3} remaining players", _totalTeams.Count, _remainingTeams.Count, total, remaining);
		if (PhotonNetwork.inRoom)
		{
			_lastValidRem = remaining;
			_lastValidTot = total;
			_lastValidRemT = _remainingTeams.Count;
			_lastValidTotT = _totalTeams.Count;
		}

		// Don't report that the game is over before a few seconds; just want
		// to make sure everything is 'caught up.'
		if (Time.time < _matchStartTime + killReportSpeed)
		{
			return;
		}

		DebugCanvas.LogFormat("Game has {0} players ({1} remaining)", total, remaining);
		Util.LogFormat("Time >= {0}", (_matchStartTime + killReportSpeed).ToString());
		if (MatchManager.Instance().MatchStarted())
		{
			// By player count, one or fewer living ends the match; the local player places 1 if
			// alive, otherwise 2. AR already returned at the top, so only FFA reaches this branch
			// in practice.
			if (MatchManager.Instance().gameType == GameType.FFA || MatchManager.Instance().gameType == GameType.AR)
			{
				if (MatchManager.Instance().MatchStarted() && remaining <= 1)
				{
					if (NetworkedPlayer.myPlayer.IsAlive())
					{
						MenuMatchOverMP.Instance().Populate(1, total);
					}
					else
					{
						MenuMatchOverMP.Instance().Populate(2, total);
					}
					if (!MatchManager.Instance().GameHasEnded())
					{
						Util.LogFormat("*** WAITTHENENDMATCH");
						DebugCanvas.LogFormat("UIManager EvaluateGameState");
						StartCoroutine(WaitThenEndGame(3.0f));
					}
				}
			}
			else
			{
				// In team modes the match ends when one or fewer teams have living members, and
				// placement depends only on whether the local player is alive.
				if (_remainingTeams.Count <= 1)
				{
					if (NetworkedPlayer.myPlayer.IsAlive())
					{
						MenuMatchOverMP.Instance().Populate(1, _totalTeams.Count);
					}
					else
					{
						MenuMatchOverMP.Instance().Populate(2, _totalTeams.Count);
					}

					if (!MatchManager.Instance().GameHasEnded())
					{
						Util.LogFormat("*** WAITTHENENDMATCH");
						DebugCanvas.LogFormat("UIManager EvaluateGameState");
						StartCoroutine(WaitThenEndGame(3.0f));
					}
				}
			}
		}
	}

	List<int> remainingTeams = new List<int>();

	/// <summary>
	/// Runs only when EvaluateGameState does not, meaning AR mode or the alternate method off.
	/// Remaining is the scoreboard entry count, clamped to the total player count.
	/// </summary>
	public void RefreshPlayerList(List<ScoreboardEntry> scores)
	{
		if (MatchManager.Instance().gameType != GameType.AR && ServerSideSettings.CurrentSettings().alternateGameEndMethod)
		{
			return;
		}
		
		int total = MatchManager.Instance().TotalPlayers();
		int totalTeams = MatchManager.Instance().Totalteams();
		int remaining = scores.Count;
		if (remaining > total)
			remaining = total;
		// Before start both counts are taken from the scoreboard, so the HUD does not show a stale
		// MatchManager total.
		if (!MatchManager.Instance().MatchStarted())
		{
			// start of match isn't reliable
			total = scores.Count;
			remaining = scores.Count;
		}

		playerCountRemaining.text = Localizer.String("gr_53", true, new string[] { remaining.ToString() });

		if (PhotonNetwork.inRoom)
		{
			_lastValidRem = remaining;
			_lastValidTot = total;
			_lastValidRemT = MatchManager.Instance().RemainingTeams();
			_lastValidTotT = totalTeams;
		}

		DebugCanvas.LogFormat("Game has {0} total players with {1} remaining", total, remaining);
		if (MatchManager.Instance().MatchStarted())
		{
			if (MatchManager.Instance().gameType == GameType.FFA || MatchManager.Instance().gameType == GameType.AR)
			{
				if (MatchManager.Instance().MatchStarted() && remaining <= 1)
				{
					// A win needs exactly one entry left, belonging to this client and not an AI
					// (AI entries carry a non-negative aiPhotonViewId). Every other case reports
					// place 2.
					if (scores.Count == 1 && scores[0].player == PhotonNetwork.player && scores[0].aiPhotonViewId < 0)
					{
						MenuMatchOverMP.Instance().Populate(1, total);
					}
					else {
						MenuMatchOverMP.Instance().Populate(2, total);
                    }

					if (!MatchManager.Instance().GameHasEnded())
					{
						Util.LogFormat("*** WAITTHENENDMATCH");
						DebugCanvas.LogFormat("UIManager RefreshPlayerList");
						StartCoroutine(WaitThenEndGame(3.0f));
					}
				}
			}
			else
			{
				// Distinct non-negative teams among the remaining entries. At one or fewer, the
				// local player wins only if they have a team and it is among them, so zero teams
				// reports place 2.
				List<int> teams = new List<int>();
				foreach (ScoreboardEntry entry in scores)
				{
					if (entry.team >= 0 && !teams.Contains(entry.team))
					{
						teams.Add(entry.team);
					}
				}
				if (teams.Count <= 1)
				{
					if (NetworkedPlayer.myTeam >= 0 && teams.Contains(NetworkedPlayer.myTeam))
					{
						MenuMatchOverMP.Instance().Populate(1, totalTeams);
					}
					else
					{
						MenuMatchOverMP.Instance().Populate(2, totalTeams);
					}

					if (!MatchManager.Instance().GameHasEnded())
					{
						Util.LogFormat("*** WAITTHENENDMATCH");
						DebugCanvas.LogFormat("UIManager RefreshPlayerList");
						StartCoroutine(WaitThenEndGame(3.0f));
					}
				}
			}
		}
	}

    /// <summary>
    /// Same wait-then-end as WaitThenEndGame, but it leaves the gameplay HUD visible.
    /// </summary>
    IEnumerator WaitThenEndMatch(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
		DebugCanvas.LogFormat("UIManager WaitThenEndMatch");

		MatchManager.Instance().EndMatch();
    }

    [PunRPC]
    public void ReportKill(string killerName, string killeeName)
    {
		deathMessageQueue.Enqueue(killerName, killeeName);
    }

	[PunRPC]
	public void ReportBoundsDeath(string playerName)
	{
		deathMessageQueue.EnqueueBoundsDeath(playerName);
	}

	/// <summary>
	/// Before start this leaves without ending the match, and in a tutorial it quits the tutorial.
	/// In a live match it covers the screen, records current counts, and kills the local player on
	/// all clients with an upward direction and zero force. The match ends 2 seconds later.
	/// </summary>
	public void EndGameButtonClicked()
	{
		if (!MatchManager.Instance().MatchStarted())
		{
			MatchManager.Instance().LeaveEarly();
		}
		else if (TutorialManager.Current() != null)
		{
			TutorialManager.Current().QuitTutorial(false);
		}
		else
		{
			// UI
			CoverScreen();

			if (MatchManager.Instance().gameType == GameType.FFA || MatchManager.Instance().gameType == GameType.AR)
			{
				MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers());
			}
			else
			{
				MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingTeams(), MatchManager.Instance().Totalteams());
			}

			// Game play
			if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsAlive())
			{
				NetworkedPlayer.myPlayer.photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0f);
			}

			Util.LogFormat("*** WAITTHENENDMATCH");
			DebugCanvas.LogFormat("UIManager EndGameButtonClicked");
			StartCoroutine(WaitThenEndGame(2f));
		}
	}

	/// <summary>
	/// The HUD is hidden at once, before the wait, so it is gone during the delay.
	/// </summary>
	private IEnumerator WaitThenEndGame(float waitTime)
	{
		Instance().HideGameplayUI();
		yield return new WaitForSeconds(waitTime);
		DebugCanvas.LogFormat("UIManager WaitThenEndGame");

		MatchManager.Instance().EndMatch();
	}

	/// <summary>
	/// Fetched lazily on first shake and reused; shaking is skipped entirely in AR mode.
	/// </summary>
	CameraShake cameraShake;
	public void ShakeCamera(float strength, float duration)
	{
		if (GameController.arMode)
		{
			return;
		}
		if (cameraShake == null) cameraShake = GetComponent<CameraShake>();
		if (cameraShake != null)
		{ 
			cameraShake.Shake(strength, duration);
		}
	}

	public void CoverScreen()
	{
		StartCoroutine(coverScreen());
	}
	/// <summary>
	/// Each frame closes 2×deltaTime of the remaining gap to full opacity, about 3.3% per frame at
	/// 60 fps, so the cover eases in rather than appearing linearly.
	/// </summary>
	IEnumerator coverScreen()
	{
		screenCover.gameObject.SetActive(true);
		while (screenCover.alpha != 1f)
		{
			screenCover.alpha = Mathf.Lerp(screenCover.alpha, 1, 2.0f * Time.deltaTime);
			yield return null;
		}
	}

	public void UncoverScreen()
	{
		StartCoroutine(KeepScreenUncovered(1f));
	}
	/// <summary>
	/// For the whole duration the cover is switched off every frame, overriding any activation by
	/// coverScreen during that window.
	/// </summary>
	IEnumerator KeepScreenUncovered(float duration)
	{
		float endTime = Time.time + duration;
		while (Time.time < endTime)
		{
			if (screenCover.gameObject.activeSelf)
				screenCover.gameObject.SetActive(false);
			yield return null;
		}
	}

	/////////
	// Gun stuff
	public void GunButtonPressed(int gunType)
	{
		if (NetworkedPlayer.myPlayer != null)
		{
			NetworkedPlayer.myPlayer.SwitchToGun((Weapon.Type)gunType);
		}
	}



	// Gun things
	public void DidGetWeapon(Weapon.WeaponDescriptor withDescriptor, bool alreadyCarrying, bool equip)
	{
		MissionGoal equipMission = MissionGoal.EQUIP_PISTOL;
		switch (withDescriptor.type)
		{
			case Weapon.Type.MELEE:
				pistolSlot.Populate(withDescriptor, alreadyCarrying);
				equipMission = MissionGoal.EQUIP_PISTOL;
				break;
			case Weapon.Type.LIGHT:
				smgSlot.Populate(withDescriptor, alreadyCarrying);
				equipMission = MissionGoal.EQUIP_SMG;
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.Populate(withDescriptor, alreadyCarrying);
				equipMission = MissionGoal.EQUIP_SHOTGUN;
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.Populate(withDescriptor, alreadyCarrying);
				equipMission = MissionGoal.EQUIP_RIFLE;
				break;
		}

		if (!alreadyCarrying && withDescriptor != Weapon.defaultDescriptor)
		{
			MissionsManager.Instance().EquippedItem(equipMission, withDescriptor.rarity, withDescriptor.worldCounterpartId);
		}

		if (equip)
		{
			GunButtonPressed((int) withDescriptor.type);
		}
	}

	/// <summary>
	/// Unlike weapons, a mission is reported on every call; a type matching no case reports
	/// EQUIP_FEET without filling any slot.
	/// </summary>
	public void DidGetClothing(Clothing.ClothingComboDescriptor withDescriptor)
	{
		MissionGoal missionType = MissionGoal.EQUIP_FEET;
		switch (withDescriptor.type)
		{
			case Clothing.Type.HEAD_ARMOR:
				headSlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_HEAD;
				break;
			case Clothing.Type.MASK:
				faceSlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_FACE;
				break;
			case Clothing.Type.BODY_ARMOR:
				bodySlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_CHEST;
				break;
			case Clothing.Type.LEG_ARMOR:
				legSlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_LEGS;
				break;
			case Clothing.Type.SHOES:
				footSlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_FEET;
				break;
			case Clothing.Type.BACKPACK:
				backpackSlot.Populate(withDescriptor);
				missionType = MissionGoal.EQUIP_BACKPACK;
				break;
		}

		MissionsManager.Instance().EquippedItem(missionType, withDescriptor.rarity, withDescriptor.worldCounterpartId);
	}

	public void DidChangeHealthPickups(int count)
	{
		healthSlot.Populate(count);
	}

	/// <summary>
	/// All four highlights are cleared first, so a type matching no case leaves none lit.
	/// </summary>
	public void HighlightWeapon(Weapon.Type ofType)
	{
		pistolHighlight.SetActive(false);
		smgHighlight.SetActive(false);
		shotgunHighlight.SetActive(false);
		rifleHighlight.SetActive(false);

		switch (ofType)
		{
			case Weapon.Type.MELEE:
				pistolHighlight.SetActive(true);
				break;
			case Weapon.Type.LIGHT:
				smgHighlight.SetActive(true);
				break;
			case Weapon.Type.MEDIUM:
				shotgunHighlight.SetActive(true);
				break;
			case Weapon.Type.HEAVY:
				rifleHighlight.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Animator state 0 means no prompt, 1 means a dinosaur to mount, 2 means riding. Only while
	/// riding does the attack button replace the origin indicator and arrows. promptDino is stored
	/// even when no local player exists.
	/// </summary>
	public void SetDinoPrompt(WorldDinosaur dino)
	{
		promptDino = dino;

		dinoAttackButton.enabled = false;
		attackOriginUI.enabled = true;
		attackOriginUArrows.enabled = true;

		if (NetworkedPlayer.myPlayer == null)
		{
			dinoButtonAnimator.SetInteger("state", 0);
		}	
		else if (NetworkedPlayer.myPlayer.currentDino != null)
		{
			dinoButtonAnimator.SetInteger("state", 2);
			dinoAttackButton.enabled = true;
			attackOriginUI.enabled = false;
			attackOriginUArrows.enabled = false;
		}
		else if (dino == null)
		{
			dinoButtonAnimator.SetInteger("state", 0);
		}
		else if (dino != null)
		{
			dinoButtonAnimator.SetInteger("state", 1);
		}
	}

	/// <summary>
	/// While riding this dismounts. Otherwise only the master client is asked to mount the prompted
	/// dinosaur, sending the local player's view id.
	/// </summary>
	public void OnDinoButtonPressed()
	{
		if (NetworkedPlayer.myPlayer == null)
		{
			return;
		}
		if (NetworkedPlayer.myPlayer.currentDino != null)
		{
			NetworkedPlayer.myPlayer.DoDinoDismount();
		}
		else if (promptDino != null && promptDino.photonView != null)
		{
			promptDino.photonView.RPC("Mount", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
		}
	}

	public void ClearAllComparisons()
	{
		// Walks enum values 0 to 11; values with no matching slot in SetClothingComparison do
		// nothing.
		for (int i = 0; i < 12; ++i)
		{
			SetClothingComparison((Clothing.Type)i, null);
		}

		SetWeaponComparison(Weapon.Type.MELEE, null);
		SetWeaponComparison(Weapon.Type.LIGHT, null);
		SetWeaponComparison(Weapon.Type.MEDIUM, null);
		SetWeaponComparison(Weapon.Type.HEAVY, null);

		SetHealthPickupComparison(null);
	}

	public void SetClothingComparison(Clothing.Type ofType, ClothingPickup forPickup)
	{
		switch (ofType)
		{
			case Clothing.Type.HEAD_ARMOR:
				headSlot.SetComparison(forPickup);
				break;
			case Clothing.Type.MASK:
				faceSlot.SetComparison(forPickup);
				break;
			case Clothing.Type.BODY_ARMOR:
				bodySlot.SetComparison(forPickup);
				break;
			case Clothing.Type.LEG_ARMOR:
				legSlot.SetComparison(forPickup);
				break;
			case Clothing.Type.SHOES:
				footSlot.SetComparison(forPickup);
				break;
			case Clothing.Type.BACKPACK:
				backpackSlot.SetComparison(forPickup);
				break;
		}
	}

	public void SetWeaponComparison(Weapon.Type ofType, WeaponPickup forPickup)
	{
		switch (ofType)
		{
			case Weapon.Type.MELEE:
				pistolSlot.SetComparison(forPickup);
				break;
			case Weapon.Type.LIGHT:
				smgSlot.SetComparison(forPickup);
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.SetComparison(forPickup);
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.SetComparison(forPickup);
				break;
		}
	}

	public void SetHealthPickupComparison(HealthPickup forPickup)
	{
		healthSlot.SetComparison(forPickup);
	}

	// Ammo stuff
	public void UpdateHealthPacks(int amount, int capacity)
	{
		// Shown as amount over capacity, e.g. 3 and 5 display "3/5".
		healthText.text = string.Format("{0}/{1}", amount, capacity);
	}

	/// <summary>
	/// MELEE has no ammo display, so it falls through every case.
	/// </summary>
	public void UpdateAmmo(Weapon.Type type, int ammo, int capacity, int bonusCapacity)
	{
		switch (type)
		{
			case Weapon.Type.LIGHT:
				smgSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
				break;
		}
	}

	public void DidGetAmmo(Weapon.Type ammoType)
	{
		switch (ammoType)
		{
			case Weapon.Type.LIGHT:
				SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SMG);
				smgSlot.GotAmmo();
				break;
			case Weapon.Type.MEDIUM:
				SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SHOTGUN);
				shotgunSlot.GotAmmo();
				break;
			case Weapon.Type.HEAVY:
				SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_RIFLE);
				rifleSlot.GotAmmo();
				break;
		}
	}

	public void DidDenyAmmo(Weapon.Type ammoType)
	{
		switch (ammoType)
		{
			case Weapon.Type.LIGHT:
				smgSlot.DeniedAmmo();
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.DeniedAmmo();
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.DeniedAmmo();
				break;
		}
	}

	public void DidDenyAmmoNoWeapon(Weapon.Type ammoType)
	{
		switch (ammoType)
		{
			case Weapon.Type.LIGHT:
				smgSlot.DeniedAmmoNoWeapon();
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.DeniedAmmoNoWeapon();
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.DeniedAmmoNoWeapon();
				break;
		}
	}

	public void DidDryFire(Weapon.Type ammoType)
	{
		switch (ammoType)
		{
			case Weapon.Type.LIGHT:
				smgSlot.DryFired();
				break;
			case Weapon.Type.MEDIUM:
				shotgunSlot.DryFired();
				break;
			case Weapon.Type.HEAVY:
				rifleSlot.DryFired();
				break;
		}
	}


	public void ShowMiniMap()
	{
		if (miniMapAnimator != null)
		{
			miniMapAnimator.SetTrigger("Press");
		}
	}


	/// <summary>
	/// Looks up messageId in the localizer with replacementText as its single substitution and
	/// queues the result for messageDuration seconds.
	/// </summary>
	[PunRPC]
    protected void PostMessage(string messageId, string replacementText, float messageDuration)
	{
		messageQueue.Enqueue(Localizer.String(messageId, false, new string[] { replacementText }), messageDuration);
	}
}
