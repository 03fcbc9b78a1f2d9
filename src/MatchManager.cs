using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchManager
{
	public static MatchManager Instance() { throw new NotImplementedException(); }
	public static bool InGame() { throw new NotImplementedException(); }
	public GameType gameType;
	public bool MatchStarted() { throw new NotImplementedException(); }
	public bool GameHasEnded() { throw new NotImplementedException(); }
	public void EndMatch() { throw new NotImplementedException(); }
	public void LeaveEarly() { throw new NotImplementedException(); }
	public int TotalPlayers() { throw new NotImplementedException(); }
	public int Totalteams() { throw new NotImplementedException(); }
	public int RemainingPlayers() { throw new NotImplementedException(); }
	public int RemainingTeams() { throw new NotImplementedException(); }
	public class PlayerState
	{
		public int teamId;
		public bool hasSpawned;
		public bool isDead;
	}
}
