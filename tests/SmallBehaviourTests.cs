/*
 * These tests build a match scene, step it frame by frame through EngineLoop, and check the
 * results in UI text, animator states, PlayerPrefs, quality settings, recorded sounds and culling
 * matrices. Each test calls MatchScene.Build for its own scene. Static state such as
 * TutorialScreen.hasDoneTutorial and PlayerPrefs survives a rebuild, so tests set it at their
 * start.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The message queue and the small behaviours of the match scene.
public class SmallBehaviourTests
{
	/// <summary>
	/// Returns the clip names of every play recorded so far. To see only its own sounds, a test
	/// clears AudioSource.played first.
	/// </summary>
	static string[] Sounds() => AudioSource.played.Select(p => p.clip.name).ToArray();

	[Fact]
	public void MessageQueueShowsEachMessageForItsDurationAndDropsEmptyOnes()
	{
		var s = MatchScene.Build();
		var queue = s.Get<MessageQueue>("messageQueue");
		var idle = s.Get<Animator>("messageQueue/animator");
		queue.Enqueue("First", 1f);
		queue.Enqueue("", 1f);
		queue.Enqueue("Second", 2f);
		var shown = new List<string>();
		var idleAt = new List<bool>();
		// 40 frames of 0.1 s give 4 s, which covers First for 1 s, Second for 2 s and the idle
		// time after them.
		for (int frame = 0; frame < 40; frame++)
		{
			EngineLoop.RunFrame(0.1f);
			shown.Add(s.Get<Text>("messageQueue/text").text);
			idleAt.Add(idle.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle"));
		}
		// First fills frames 0 to 10. Second appears at frame 11, so the empty message took no
		// time.
		Assert.Equal(11, shown.Count(t => t == "First"));
		Assert.Equal("Second", shown[11]);
		Assert.Equal(new[] { "First", "Second" }, shown.Distinct());
		// Second fills frames 11 to 30, which is 20 frames or 2 s. The animator is idle from frame
		// 31 on.
		Assert.False(idleAt[30]);
		Assert.True(idleAt.Skip(31).All(i => i));
	}

	[Fact]
	public void TutorialScreenWaitsForBothButtonsHeldAndHidesOnceDone()
	{
		TutorialScreen.hasDoneTutorial = false;
		var s = MatchScene.Build();
		PhotonNetwork.LeaveRoom(); // not in a room yet: no match countdown beeps
		var tutorial = s.world.tutorial;
		var left = tutorial.transform.Find("LeftButton").GetComponent<TutorialButton>();
		var right = tutorial.transform.Find("RightButton").GetComponent<TutorialButton>();
		var text = tutorial.transform.Find("Countdown").GetComponent<Text>();
		// Hidden here so the test can check that finishing the tutorial turns it back on.
		s.canvas.Find("gameplayUI").gameObject.SetActive(false);
		EngineLoop.RunFrame(0.25f);
		Assert.True(tutorial.gameObject.activeSelf);

		left.OnPointerDown(null);
		right.OnPointerDown(null);
		AudioSource.played.Clear();
		// After 0.5 s with both buttons held, the countdown shows 3. Releasing one button clears
		// it.
		EngineLoop.Run(0.5f, 0.25f);
		Assert.Equal("3", text.text);
		right.OnPointerUp(null);
		EngineLoop.RunFrame(0.25f);
		Assert.Equal("", text.text);

		right.OnPointerDown(null);
		var shown = new List<string>();
		// 12 frames of 0.25 s give 3 s, enough for 3, 2, 1 and then the hide.
		for (int frame = 0; frame < 12; frame++)
		{
			EngineLoop.RunFrame(0.25f);
			shown.Add(text.text);
		}
		Assert.Equal(new[] { "3", "2", "1" }, shown.Distinct());
		Assert.False(tutorial.gameObject.activeSelf);
		Assert.True(TutorialScreen.hasDoneTutorial && s.canvas.Find("gameplayUI").gameObject.activeSelf);
		// Counted from the clear before the first hold, so the beeps of both holds are included.
		Assert.Equal(new[] { "Tutorial_ShortBeep", "Tutorial_ShortBeep", "Tutorial_ShortBeep", "Tutorial_ShortBeep", "Tutorial_LongBeep" }, Sounds());
		s = MatchScene.Build(); // done: the next match's screen hides at its start
		EngineLoop.RunFrame(0.25f);
		Assert.False(s.world.tutorial.gameObject.activeSelf);
	}

	[Fact]
	public void QualityDropsAfterFourSlowChecksInAMatchAndRisesAfterFourFastOnes()
	{
		PlayerPrefs.DeleteAll();
		var s = MatchScene.Build();
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));
		Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
		Assert.Equal(200, Shader.globalMaximumLOD);

		// 8 s of slow frames before StartMatch leave the quality unchanged, because checks count
		// only during a match.
		EngineLoop.Run(8, 0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));

		s.match.StartMatch();
		// At 10 fps the quality holds through 4 s and has dropped to 1 by 4.5 s. The shader LOD
		// stays at 200.
		EngineLoop.Run(4, 0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));
		EngineLoop.Run(0.5f, 0.1f);
		Assert.Equal(1, PlayerPrefs.GetInt("qualitySetting"));
		Assert.True(PerformanceCutoffObject.useLowQualityObjects);
		Assert.Equal(200, Shader.globalMaximumLOD);

		// 10 s at 60 fps raise the quality back to 2 and turn off low quality objects.
		EngineLoop.Run(10, 1 / 60f);
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));
		Assert.False(PerformanceCutoffObject.useLowQualityObjects);

		s = MatchScene.Build(GameType.AR); // an AR match counts no frames
		s.AddPlayer<AIPlayer>("Bot", 1);
		s.match.StartMatch();
		EngineLoop.Run(5, 0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));
	}

	[Fact]
	public void SavedQualityIsClampedToThePresets()
	{
		var s = MatchScene.Build();
		// A fresh copy of the quality object applies the saved value. Here -3 becomes preset 0,
		// with no shadows and LOD 125.
		PlayerPrefs.SetInt("qualitySetting", -3);
		Object.Instantiate(s.world.quality.gameObject);
		Assert.Equal(0, PlayerPrefs.GetInt("qualitySetting"));
		Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
		Assert.Equal(125, Shader.globalMaximumLOD);
		// A value above the presets becomes the top preset, 2.
		PlayerPrefs.SetInt("qualitySetting", 9);
		Object.Instantiate(s.world.quality.gameObject);
		Assert.Equal(2, PlayerPrefs.GetInt("qualitySetting"));
	}

	[Fact]
	public void DinosaurSoundsPlayAtItsPositionWithTheirVolumes()
	{
		var raptor = MatchScene.Build().world.raptor;
		raptor.PlayAttackSound();
		raptor.PlayStepSound();
		raptor.PlayStartSound();
		raptor.PlayDeathSound();
		// The last four plays are the four calls above. Their volumes, 1, 1, 0.8 and 0.5, follow
		// the same order.
		var played = AudioSource.played.TakeLast(4).ToArray();
		Assert.Equal(new[] { raptor.attackSound, raptor.stepSound, raptor.startSound, raptor.deathSound }.Select(g => g.ToString()), played.Select(p => p.clip.name));
		Assert.Equal(new[] { 1f, 1f, 0.8f, 0.5f }, played.Select(p => p.volume));
		Assert.All(played, p => Assert.Equal(raptor.transform.position, p.position));
	}

	[Fact]
	public void CullingUsesTheHugeVolumeOrTheCamerasOwnAndCullsFromAbove()
	{
		var world = MatchScene.Build().world;
		EngineLoop.RunFrame(0.1f);
		var main = world.mainCamera;
		// By default the culling matrix is the camera's own projection times its world to camera
		// matrix.
		Assert.Equal(main.projectionMatrix * main.worldToCameraMatrix, main.lastCullingMatrix);
		Scene.Wire(main.GetComponent<CullingTest>(), new { screwUpCulling = true });
		EngineLoop.RunFrame(0.1f);
		// With screwUpCulling on, it becomes an orthographic box 99999 on each side, moved back
		// half its depth.
		Assert.Equal(Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999) * Matrix4x4.Translate(Vector3.forward * -99999 / 2), main.lastCullingMatrix);

		var map = world.mapCamera;
		// This reference camera sits 100 units up, looks down, and has forward as its up. The map
		// camera culls with this camera's matrix, not its own, while it stays at (5, 30, 5).
		var above = new GameObject("Above", typeof(Camera)).GetComponent<Camera>();
		above.enabled = false;
		above.transform.position = Vector3.up * 100;
		above.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		Assert.Equal(above.cullingMatrix, map.lastCullingMatrix);
		Assert.NotEqual(map.cullingMatrix, map.lastCullingMatrix);
		Assert.Equal(new Vector3(5, 30, 5), map.transform.position);
	}

	[Fact]
	public void UnlocalizedTextsRecordEachTextOrEmpty()
	{
		var tools = MatchScene.Build().world.tools;
		var label = Scene.UI("Label", null, typeof(Text));
		label.GetComponent<Text>().text = "Play";
		var fancy = Scene.UI("Fancy", null, typeof(TMP_Text));
		fancy.GetComponent<TMP_Text>().text = "Quit";
		// Blank has no text component, so its entry records an empty string. Each entry keeps its
		// game object.
		tools.SetUnlocalizedTexts(new List<GameObject> { label, fancy, Scene.UI("Blank", null) });
		Assert.Equal(new[] { "Play", "Quit", "" }, tools.unlocalizedTexts.Select(e => e.textValue));
		Assert.Same(fancy, tools.unlocalizedTexts[1].gameObject);
	}
}
