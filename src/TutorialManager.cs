using UnityEngine;

/// <summary>
/// Runs the tutorial match; Current() is null in a normal match.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	static TutorialManager current;

	public static TutorialManager Current()
	{
		return current;
	}

	void Awake()
	{
		current = this;
	}

	/// <summary>
	/// Ends the tutorial match; completed (not merely quit) is remembered.
	/// </summary>
	public void QuitTutorial(bool completed)
	{
		if (completed) PlayerPrefs.SetInt("tutorialComplete", 1);
		MatchManager.Instance().EndMatch();
	}
}
