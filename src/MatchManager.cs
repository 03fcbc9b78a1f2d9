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

	/// <summary>True while a match is running.</summary>
	public static bool InGame()
	{
		return instance != null && instance.started && !instance.ended;
	}

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		Sync();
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

	public void EndMatch()
	{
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
