using System;
using UnityEngine;

/// <summary>The start: builds each scene as the engine would load it, runs a few seconds of frames and prints the game's log.</summary>
public static class Program
{
	public static void Main()
	{
	}
}
