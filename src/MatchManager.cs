using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match: its game type, whether it has started or ended, and the players and teams in it. A
/// player who left (destroyed) keeps its last state, so it still counts in the totals.
/// </summary>
public class MatchManager : MonoBehaviour
{
	static MatchManager instance;

	public GameType gameType;
	public Dictionary<NetworkedPlayer, PlayerState> players = new Dictionary<NetworkedPlayer, PlayerState>();
	bool started, ended;
	// Seconds of matchmaking once in a room; the HUD counts the last 10 down.
	[SerializeField] float matchmakingTime = 10;
	float timeLeft;
	int reportedTotal = -1, reportedRemaining = -1;
	float nextEvaluation;
	bool spectating;

	public class PlayerState
	{
		public int teamId;
		public bool hasSpawned;
		public bool isDead;
	}

	public static MatchManager Instance()
	{
		return instance;
	}

	/// <summary>
	/// True while a match is running.
	/// </summary>
	public static bool InGame()
	{
		return instance != null && instance.started && !instance.ended;
	}

	void Awake()
	{
		instance = this;
		timeLeft = matchmakingTime;
	}

	/// <summary>
	/// In a room: counts the matchmaking time down on the HUD, starts the match at zero, and reports the
	/// players still in to the HUD, which decides when the match is over.
	/// </summary>
	void Update()
	{
		Sync();
		if (!PhotonNetwork.inRoom || ended)
		{
			return;
		}
		if (!started)
		{
			timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0);
			UIManager.Instance().UpdateCountdownTimer(timeLeft, matchmakingTime);
			if (timeLeft <= 0)
			{
				StartMatch();
				UIManager.Instance().HideStartPanel();
				if (IsTeamMode())
				{
					UIManager.Instance().PopulateTeammateUI(Team(NetworkedPlayer.myTeam));
				}
				reportedTotal = -1;
			}
		}
		ReportPlayers();
	}

	// The players still in go to the HUD whenever one spawns, dies or leaves, and at the start; the
	// state is evaluated each second. A dead local player in a team mode spectates the team.
	void ReportPlayers()
	{
		int total = TotalPlayers(), remaining = RemainingPlayers();
		if (total != reportedTotal || remaining != reportedRemaining)
		{
			reportedTotal = total;
			reportedRemaining = remaining;
			var scores = new List<ScoreboardEntry>();
			foreach (var entry in players)
			{
				if (entry.Key == null || !entry.Value.hasSpawned || entry.Value.isDead) continue;
				scores.Add(new ScoreboardEntry { player = entry.Key.photonView.owner, aiPhotonViewId = entry.Key is AIPlayer ? entry.Key.photonView.viewID : -1, team = entry.Value.teamId });
			}
			UIManager.Instance().RefreshPlayerList(scores);
			if (!spectating && IsTeamMode() && NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.isDead)
			{
				spectating = true;
				UIManager.Instance().Spectate(Team(NetworkedPlayer.myTeam));
			}
		}
		if (Time.time >= nextEvaluation)
		{
			nextEvaluation = Time.time + 1;
			UIManager.Instance().EvaluateGameState(players);
		}
	}

	bool IsTeamMode()
	{
		return gameType != GameType.FFA && gameType != GameType.AR;
	}

	List<NetworkedPlayer> Team(int teamId)
	{
		var team = new List<NetworkedPlayer>();
		foreach (var entry in players)
		{
			if (entry.Value.teamId == teamId) team.Add(entry.Key);
		}
		return team;
	}

	// The states follow the players still here; one who left keeps its last state.
	void Sync()
	{
		foreach (var entry in players)
		{
			if (entry.Key == null) continue;
			entry.Value.hasSpawned = entry.Key.hasSpawned;
			entry.Value.isDead = entry.Key.isDead;
		}
	}

	public void AddPlayer(NetworkedPlayer player, int teamId)
	{
		players[player] = new PlayerState { teamId = teamId };
		if (player == NetworkedPlayer.myPlayer) NetworkedPlayer.myTeam = teamId;
	}

	public void StartMatch()
	{
		started = true;
	}

	public bool MatchStarted()
	{
		return started;
	}

	public bool GameHasEnded()
	{
		return ended;
	}

	/// <summary>
	/// Ends the match and leaves the room, once.
	/// </summary>
	public void EndMatch()
	{
		if (ended) return;
		ended = true;
		LeaveEarly();
	}

	public void LeaveEarly()
	{
		if (PhotonNetwork.inRoom) PhotonNetwork.LeaveRoom();
	}

	public int TotalPlayers()
	{
		return Count(false, false);
	}

	public int Totalteams()
	{
		return Count(true, false);
	}

	public int RemainingPlayers()
	{
		return Count(false, true);
	}

	public int RemainingTeams()
	{
		return Count(true, true);
	}

	// Counts spawned players (or their teams, ids >= 0); remaining ones are present and not dead.
	int Count(bool teams, bool remaining)
	{
		Sync();
		var ids = new HashSet<int>();
		int n = 0;
		foreach (var entry in players)
		{
			PlayerState s = entry.Value;
			if (!s.hasSpawned || remaining && (entry.Key == null || s.isDead)) continue;
			n++;
			if (s.teamId >= 0) ids.Add(s.teamId);
		}
		return teams ? ids.Count : n;
	}
}
