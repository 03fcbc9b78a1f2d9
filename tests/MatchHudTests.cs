/*
 * Drives the in-match HUD through a built match scene and checks what the canvas, sounds, network
 * room and match state show afterwards. Each test calls Build or MatchScene.Build first, which
 * replaces the shared field s, so a test that builds twice checks only the second scene
 * afterwards. The private helpers read the canvas by child path and send RPCs the way other
 * clients would. Time passes only through EngineLoop.RunFrame and EngineLoop.Run, so every timed
 * step (countdown ticks, the wait before a match ends, message expiry) is reached by running exact
 * amounts of game time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The in-match HUD, run from its public calls and RPCs in the match scene.
public class MatchHudTests
{
	/// <summary>
	/// The scene under test; every Build replaces it, and the helpers below always read the latest
	/// one.
	/// </summary>
	MatchScene s;

	void Build(GameType type = GameType.FFA)
	{
		s = MatchScene.Build(type);
		// One frame at 30 fps lets the scene's start-up code run before anything is checked.
		EngineLoop.RunFrame(1 / 30f);
	}

	/// <summary>
	/// Counts the entries in AudioSource.played whose clip has this name, so it counts every play
	/// since the record began, not only the plays in this test.
	/// </summary>
	static int Plays(string clip) => AudioSource.played.FindAll(p => p.clip.name == clip).Count;
	/// <summary>
	/// Reads activeSelf, so a child counts as shown even if a parent is hidden.
	/// </summary>
	bool Active(string path) => s.canvas.Find(path).gameObject.activeSelf;
	string Text(string path) => s.Get<Text>(path).text;
	/// <summary>
	/// Joins the two match-over fields so that one string such as "#1/3" covers both the place and
	/// the total.
	/// </summary>
	string Place() => Text("MatchOverMenu/placeText") + Text("MatchOverMenu/totalText");
	/// <summary>
	/// Every client gets the Die RPC, as when another client reports the death.
	/// </summary>
	static void Kill(NetworkedPlayer p) => p.photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0f);

	[Fact]
	public void TheMatchCountsDownFromTenStartsAndEndsOnceByItself()
	{
		Build();
		Assert.Same(GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>(), s.canvas.GetComponent<Canvas>().worldCamera);
		Assert.Equal(1, Plays("Menu_TitleShotgun"));
		Assert.True(Active("onlineLoadingMessage") && !Active("offlineLoadingMessage"));
		Assert.True(Active("solosImage") && !Active("duosImage"));

		// The fill and cloud positions below are what these two arguments give, checked to three
		// decimal places.
		s.ui.UpdateCountdownTimer(35, 60);
		Assert.Equal(0.25f, s.Get<Image>("startProgressBar").fillAmount, 3); // the curve at 0.5
		var clouds = s.canvas.Find("clouds").localPosition;
		Assert.True(Mathf.Approximately(-125, clouds.x) && Mathf.Approximately(125, clouds.y));
		Assert.False(Active("countDown"));

		// The match's own countdown: the music stops at 7 only, so music started again then plays on.
		SoundManager.PlayMenuSoundStatic(true);
		// Records each value the timer shows, once per change, so a tick that lasts several frames
		// is listed once.
		var shown = new List<string> { Text("countDownTimer") };
		while (!s.match.MatchStarted())
		{
			EngineLoop.RunFrame(1 / 30f);
			if (Text("countDownTimer") == shown[shown.Count - 1]) continue;
			shown.Add(Text("countDownTimer"));
			// The fourth value shown is "7". Music must be stopped exactly then and playing at
			// every other change; restarting it at "7" checks that later ticks do not stop it
			// again.
			Assert.Equal(shown.Count != 4, SoundManager.music.isPlaying);
			if (shown.Count == 4) SoundManager.PlayMenuSoundStatic(true);
		}
		Assert.Equal(new[] { "10", "9", "8", "7", "6", "5", "4", "3", "2", "1", "0" }, shown);
		// The start of the match sets UIManager.lastMatchmakingChange to the current game time.
		Assert.Equal(Time.time, UIManager.lastMatchmakingChange);
		// One beep for each of the ten counted seconds.
		Assert.Equal(10, Plays("Tutorial_LongBeep"));
		Assert.True(SoundManager.music.isPlaying);
		s.ui.HideStartPanel();
		Assert.True(!Active("startPanel") && Active("battleHeader"));
		Assert.Equal(0, s.Get<CanvasGroup>("whiteOut").alpha);
		Assert.Equal(1, Plays("Gameplay_StartStinger"));

		// Alone in FFA: first of one, and the match ends 3 s later.
		Assert.Equal("#1/1", Place());
		// At 2.9 s after the win the client is still in the room; by 3.1 s the match has ended and
		// the room has been left.
		EngineLoop.Run(2.9f);
		Assert.True(PhotonNetwork.inRoom);
		EngineLoop.Run(0.2f);
		Assert.True(s.match.GameHasEnded() && !PhotonNetwork.inRoom);
	}

	[Fact]
	public void AnOfflineDuosMatchShowsItsMessageAndImage()
	{
		s = MatchScene.Build(GameType.DUOS);
		PhotonNetwork.offlineMode = true;
		EngineLoop.RunFrame(1 / 30f);
		Assert.True(Active("offlineLoadingMessage") && !Active("onlineLoadingMessage"));
		Assert.True(Active("duosImage") && !Active("solosImage"));
	}

	[Fact]
	public void TheLastPlayerLeftWinsAndTheMatchEndsThreeSecondsLater()
	{
		Build();
		var bots = new[] { s.AddPlayer<AIPlayer>("Bot1", 1), s.AddPlayer<AIPlayer>("Bot2", 2) };
		// Ten seconds covers the countdown, so the match is running when the players are counted.
		EngineLoop.Run(10);
		Assert.True(MatchManager.InGame() && !Active("MatchOverMenu"));
		Assert.Equal("3 PLAYERS REMAINING", Text("playerCountRemaining"));

		Kill(bots[0]);
		EngineLoop.RunFrame(1 / 30f);
		Assert.Equal("2 PLAYERS REMAINING", Text("playerCountRemaining"));
		Kill(bots[1]);
		EngineLoop.RunFrame(1 / 30f);
		Assert.Equal("#1/3", Place());
		EngineLoop.Run(2.9f);
		Assert.False(s.match.GameHasEnded());
		EngineLoop.Run(0.2f);
		Assert.True(s.match.GameHasEnded() && !PhotonNetwork.inRoom && !MatchManager.InGame());

		// PlayAgain is only called once a NetworkManagerWiz named "Network" sits under the scene
		// root.
		Scene.Add<NetworkManagerWiz>("Network", s.root.transform);
		s.matchOver.PlayAgain(null, false);
		Assert.True(PhotonNetwork.inRoom && !Active("MatchOverMenu"));
	}

	[Fact]
	public void ADeadPlayerIsSecondToABotButItsTeamWinsAndItFollowsAMate()
	{
		Build();
		s.AddPlayer<AIPlayer>("Bot", 1);
		EngineLoop.Run(10);
		// Alone against one bot in FFA, the player's death ranks it second of two.
		Kill(s.player);
		EngineLoop.RunFrame(1 / 30f);
		Assert.Equal("#2/2", Place());

		// A new duos scene replaces the FFA one; the mate shares team 0 with the player and the
		// rival is on team 1.
		Build(GameType.DUOS);
		var mate = s.AddPlayer<AIPlayer>("Mate", 0);
		var rival = s.AddPlayer<AIPlayer>("Rival", 1);
		EngineLoop.Run(10);
		// The mate's health bar carries its team number, 2, the player being 1.
		Assert.Equal("2", mate.transform.Find("HealthBar/numberText").GetComponent<Text>().text);
		Kill(s.player);
		EngineLoop.RunFrame(1 / 30f);
		// With a mate still alive the camera follows that mate and no match-over menu appears.
		Assert.Same(mate, s.follow.player);
		Assert.False(Active("MatchOverMenu"));
		Kill(rival);
		EngineLoop.RunFrame(1 / 30f);
		// Once the rival dies the dead player's team is placed first of the two teams.
		Assert.Equal("#1/2", Place());
	}

	[Fact]
	public void WithTheAlternateEndMethodTheStateIsEvaluatedTenSecondsAfterTheStartAndEndsOnce()
	{
		var settings = ServerSideSettings.CurrentSettings();
		// The setting is shared by every test, so the finally block turns it off again even if an
		// assertion fails.
		settings.alternateGameEndMethod = true;
		try
		{
			Build();
			EngineLoop.Run(10);
			// The match starts at 10 s; the check is due ten seconds later, at 20 s.
			Assert.True(s.match.MatchStarted() && !Active("MatchOverMenu"));
			EngineLoop.Run(8.5f);
			// At 18.5 s nothing has been evaluated yet.
			Assert.False(Active("MatchOverMenu"));
			EngineLoop.Run(2);
			// At 20.5 s the check has run and shown first of one.
			Assert.Equal("#1/1", Place());
			// Each evaluation in the 3 s wait started another wait; only the first ends the match.
			EngineLoop.Run(2);
			// The match ended and left the room at 23 s; the room is joined at 22.5 + 0 s and
			// running 3 s more shows the later waits do not leave it again.
			PhotonNetwork.JoinRandomRoom();
			EngineLoop.Run(3);
			Assert.True(s.match.GameHasEnded() && PhotonNetwork.inRoom);
		}
		finally { settings.alternateGameEndMethod = false; }
	}

	[Fact]
	public void EndGameLeavesBeforeTheStartQuitsATutorialOrElseEndsTheMatch()
	{
		Build();
		// Before the match starts, ending only leaves the room and the match is not marked as
		// ended.
		s.ui.EndGameButtonClicked();
		Assert.True(!PhotonNetwork.inRoom && !s.match.GameHasEnded());

		Build();
		s.match.StartMatch();
		// With a TutorialManager in the scene, ending the game ends the match and leaves at once.
		Scene.Node("Tutorial", s.root.transform, typeof(TutorialManager));
		s.ui.EndGameButtonClicked();
		Assert.True(s.match.GameHasEnded() && !PhotonNetwork.inRoom);

		Build();
		s.match.StartMatch();
		s.ui.EndGameButtonClicked();
		// In a normal running match the button covers the screen, kills the player and hides the
		// gameplay UI, and the match ends about 2 s later.
		Assert.True(Active("screenCover") && s.player.isDead && !Active("gameplayUI"));
		Assert.Equal("#1/1", Place());
		EngineLoop.Run(2.1f);
		Assert.True(s.match.GameHasEnded());
	}

	[Fact]
	public void ALostConnectionShowsTheLastTeamCounts()
	{
		Build(GameType.DUOS);
		s.AddPlayer<AIPlayer>("Rival", 1);
		EngineLoop.Run(10);
		// Leaving the room first makes the failure happen outside the room, as a lost connection
		// would.
		PhotonNetwork.LeaveRoom();
		s.ui.OnConnectionFail();
		Assert.True(Active("connectionFailureObj"));
		// Shows the team place and count from before the loss, here second of two teams, and ends
		// the match after 5 s.
		Assert.Equal("#2/2", Place());
		EngineLoop.Run(5.1f);
		Assert.True(s.match.GameHasEnded());
	}

	[Fact]
	public void SpectatingFollowsLivingMatesCyclesAndMovesOffTheDead()
	{
		Build(GameType.DUOS);
		var a = s.AddPlayer<AIPlayer>("A", 0);
		var b = s.AddPlayer<AIPlayer>("B", 0);
		// The dead local player is in the list but is skipped, so the first living mate is
		// followed.
		s.player.isDead = true;
		s.ui.Spectate(new List<NetworkedPlayer> { s.player, a, b });
		Assert.False(Active("gameplayGroup"));
		Assert.True(Active("spectateGroup") && a.spectated);
		Assert.Same(a, s.follow.player);
		Assert.Same(a, NetworkedPlayer.observer);

		// SpectateNext wraps from the last mate back to the first and SpectatePrev wraps the other
		// way.
		s.ui.SpectateNext();
		Assert.Same(b, s.follow.player);
		s.ui.SpectateNext();
		Assert.Same(a, s.follow.player);
		s.ui.SpectatePrev();
		Assert.Same(b, s.follow.player);
		EngineLoop.RunFrame(1 / 30f);
		// The prev and next buttons are refreshed in the frame after a change, not by the call
		// itself.
		Assert.True(Active("SpectatePrev"));

		Object.Destroy(b.gameObject);
		// Within about a second the destroyed mate is dropped, the camera moves back to the one
		// left and the next button is hidden because there is no other mate.
		EngineLoop.Run(1.1f);
		Assert.Same(a, s.follow.player);
		Assert.False(Active("SpectateNext"));
	}

	[Fact]
	public void TeammatesAreNumberedInTheirColoursOnEveryMarker()
	{
		Build(GameType.DUOS);
		var mates = new List<NetworkedPlayer> { s.player, s.AddPlayer<AIPlayer>("Mate1", 0), s.AddPlayer<AIPlayer>("Mate2", 0) };
		// A dead mate keeps its team colour on its icon, but its name is greyed and its edge
		// marker and map dot are hidden.
		mates[1].isDead = true;
		mates[2].transform.position = new Vector3(10, 0, 20);
		s.ui.PopulateTeammateUI(mates);
		// Colours are given by team slot, so slot 2 falls past the two colours.
		Color[] c = MatchScene.teammateColors; // two: the third mate is grey
		Assert.Equal("3", mates[2].transform.Find("HealthBar/numberText").GetComponent<Text>().text);
		Assert.Equal(Color.grey, mates[2].transform.Find("HealthBar/teamIcon").GetComponent<Image>().color);
		Assert.Equal(c[1], mates[1].transform.Find("HealthBar/teamIcon").GetComponent<Image>().color);
		Assert.Equal(c[0], s.Get<Image>("SpawnSelector/mainMarker").color);
		Assert.Equal("Player", Text("SpawnSelector/mainName"));
		// Edge marker 0 is the local player and 1 the dead mate, so only the living mate at slot 2
		// gets one.
		Assert.True(!Active("EdgeMarkers/markers0") && !Active("EdgeMarkers/markers1") && Active("EdgeMarkers/markers2"));
		Assert.Equal(Color.grey, s.Get<Image>("EdgeMarkers/markers2").color);
		Assert.True(Active("MiniMap/dots0") && !Active("MiniMap/dots1"));
		// The world position (10, 0, 20) appears as (5, 10, 0) on the map: world x and z go to map
		// x and y at half scale.
		Assert.Equal(new Vector3(5, 10, 0), s.canvas.Find("MiniMap/dots2").localPosition);
		Assert.Equal("Mate1", Text("TeammateList/names1"));
		Assert.Equal(Color.grey, s.Get<Text>("TeammateList/names1").color);
		Assert.Equal(c[1], s.Get<Image>("TeammateList/icons1").color);

		// Team spawn markers are shown and hidden by slot index, and each carries the mate's name.
		s.ui.ShowTeamSpawn(1, new Vector3(4, 0, 2), "Mate1");
		Assert.True(Active("SpawnSelector/markers1"));
		Assert.Equal("Mate1", Text("SpawnSelector/markerNames1"));
		s.ui.HideTeamSpawn(1);
		Assert.False(Active("SpawnSelector/markers1"));
	}

	[Fact]
	public void FreeForAllHasNoTeammateMarkers()
	{
		Build();
		s.ui.PopulateTeammateUI(new List<NetworkedPlayer> { s.player });
		// In FFA the number is left empty.
		Assert.Equal("", s.player.transform.Find("HealthBar/numberText").GetComponent<Text>().text);
	}

	[Fact]
	public void TheDinoButtonMountsThePromptedDinosaurAndDismounts()
	{
		Build();
		var dino = s.world.raptor.GetComponent<WorldDinosaur>();
		var button = s.Get<Animator>("dinoButtonAnimator");
		// The button's state: 1 while a dinosaur is prompted, 2 while riding, 0 once dismounted.
		s.ui.SetDinoPrompt(dino);
		Assert.Equal(1, button.GetInteger("state"));

		s.ui.OnDinoButtonPressed();
		Assert.Same(dino, s.player.currentDino);
		Assert.Same(dino.transform, s.player.transform.parent);
		Assert.Equal(2, button.GetInteger("state"));
		// While riding the attack button swaps to the dinosaur's and the attack origin marker is
		// hidden.
		Assert.True(s.Get<Image>("dinoAttackButton").enabled && !s.Get<Image>("attackOriginUI").enabled);

		s.ui.OnDinoButtonPressed();
		Assert.Null(dino.rider);
		Assert.Equal(0, button.GetInteger("state"));

		var other = s.AddPlayer<AIPlayer>("Bot", 1);
		// Another player mounts through the master first, so the player's later press finds the
		// dinosaur taken and gets no mount.
		dino.photonView.RPC("Mount", PhotonTargets.MasterClient, other.photonView.viewID);
		s.ui.SetDinoPrompt(dino);
		s.ui.OnDinoButtonPressed();
		Assert.Same(other, dino.rider);
		Assert.Null(s.player.currentDino);
	}

	[Fact]
	public void KillsGoToTheFeedAndMessagesAreLocalizedAndQueued()
	{
		Build();
		s.ui.ReportKill("Rex", "Bob");
		s.ui.photonView.RPC("ReportBoundsDeath", PhotonTargets.All, "Ann");
		// Both deaths join the same feed, one per line, and the feed clears after about 4 s.
		Assert.Equal("Rex killed Bob\nAnn was caught outside the zone", Text("deathMessageQueue/text"));
		EngineLoop.Run(4.1f);
		Assert.Equal("", Text("deathMessageQueue/text"));

		// Messages are keys: a known key is localized with its argument, and an unknown key is
		// shown as it stands. The second waits until the first's 2 s are over.
		s.ui.photonView.RPC("PostMessage", PhotonTargets.All, "gr_53", "3", 2f);
		s.ui.photonView.RPC("PostMessage", PhotonTargets.All, "gr_999", "", 2f);
		EngineLoop.RunFrame(1 / 30f);
		Assert.Equal("3 players remaining", Text("messageQueue/text"));
		EngineLoop.Run(2.1f);
		Assert.Equal("gr_999", Text("messageQueue/text"));

		// Within any 30 lines the text restarts once.
		for (int i = 1; i <= 30; i++) DebugCanvas.LogFormat("line {0}", i);
		Assert.StartsWith("line ", Text("DebugCanvas/text"));
		Assert.EndsWith("line 30", Text("DebugCanvas/text"));
	}

	[Fact]
	public void PingWarningShakeCoverAndTheRestOfTheHud()
	{
		Build();
		// A ping of 400 shows the warning and 300 hides it; before the player spawns no warning is
		// shown at any ping.
		s.ui.ShowHidePingWarning(400);
		Assert.True(Active("badPingObj"));
		s.ui.ShowHidePingWarning(300);
		Assert.False(Active("badPingObj"));
		s.player.hasSpawned = false;
		s.ui.ShowHidePingWarning(400);
		Assert.False(Active("badPingObj"));

		// The camera rig shakes for the given time and then returns exactly to zero.
		s.ui.ShakeCamera(1, 0.5f);
		EngineLoop.RunFrame(1 / 30f);
		Assert.NotEqual(Vector3.zero, s.cameraRig.localPosition);
		EngineLoop.Run(0.5f);
		Assert.Equal(Vector3.zero, s.cameraRig.localPosition);
		// In AR mode the rig does not shake at all.
		Build(GameType.AR);
		s.ui.ShakeCamera(1, 0.5f);
		EngineLoop.RunFrame(1 / 30f);
		Assert.Equal(Vector3.zero, s.cameraRig.localPosition);

		s.ui.CoverScreen();
		EngineLoop.Run(3);
		Assert.True(s.Get<CanvasGroup>("screenCover").alpha > 0.99f);
		s.ui.UncoverScreen();
		EngineLoop.RunFrame(1 / 30f);
		// Re-activating the cover after uncovering is turned off again in the next frame, so the
		// uncover holds.
		s.canvas.Find("screenCover").gameObject.SetActive(true);
		EngineLoop.RunFrame(1 / 30f);
		Assert.False(Active("screenCover"));

		s.ui.HideGameplayUI();
		Assert.False(Active("gameplayUI") || Active("gameUI"));
		s.ui.ShowGameplayUI();
		Assert.True(Active("gameplayUI") && Active("gameUI"));
		s.ui.ShowMiniMap();
		Assert.True(s.Get<Animator>("miniMapAnimator").GetCurrentAnimatorStateInfo(0).IsName("MapLarge"));
		s.ui.ShowHideMiniMap();
		// Toggling the mini map plays the switch sound once.
		Assert.Equal(1, Plays("Menu_Switch"));
		s.ui.ChangeLevelText();
		Assert.Equal("0", Text("nextLevelText"));
	}
}
