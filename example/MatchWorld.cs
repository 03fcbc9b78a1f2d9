/*
 * Build creates each object under root, then its components, then wires them, and returns a
 * MatchWorld that points at the new components. The main camera sits at (0, 2, -10) and the map
 * camera at (5, 30, 5). QualityControl gets three presets. The tutorial screen goes on the HUD
 * canvas with two buttons and a countdown Text. The raptor is placed at (12, 0, 4) and carries a
 * PhotonView, a WorldDinosaur and a DinoSounds. The tools object gets no wiring at all.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The match scene's cameras, quality control, tutorial screen, rideable dinosaur with its sounds and tools object.</summary>
public class MatchWorld
{
	public Camera mainCamera, mapCamera;
	public QualityControl quality;
	public TutorialScreen tutorial;
	public DinoSounds raptor;
	public WizToolsObj tools;

	public static MatchWorld Add(Transform root, Transform hudCanvas)
	{
		var world = new MatchWorld();
		var main = Scene.Node("Main Camera", root, typeof(Camera), typeof(CullingTest));
		// The MainCamera tag is what lets GameObject.FindGameObjectWithTag("MainCamera") find this
		// camera.
		main.tag = "MainCamera";
		main.transform.position = new Vector3(0, 2, -10);
		world.mainCamera = main.GetComponent<Camera>();
		world.mapCamera = Scene.Node("Map Camera", root, typeof(Camera), typeof(DisableFrustumCulling)).GetComponent<Camera>();
		world.mapCamera.transform.position = new Vector3(5, 30, 5);

		world.quality = Scene.Node("Quality", root, typeof(QualityControl)).GetComponent<QualityControl>();
		// The presets run from Low, which turns on every low-quality option and turns shadows off,
		// to High, which sets none of them.
		Scene.Wire(world.quality, new
		{
			qualityPresets = new[]
			{
				new QualityControl.QualityPreset { name = "Low", lowQualityCanopies = true, lowQualityShaders = true, noShadows = true },
				new QualityControl.QualityPreset { name = "Medium", lowQualityCanopies = true },
				new QualityControl.QualityPreset { name = "High" },
			}
		});

		var tutorial = Scene.UI("TutorialScreen", hudCanvas, typeof(TutorialScreen));
		world.tutorial = tutorial.GetComponent<TutorialScreen>();
		Scene.Wire(world.tutorial, new
		{
			leftButton = Scene.Add<TutorialButton>("LeftButton", tutorial.transform),
			rightButton = Scene.Add<TutorialButton>("RightButton", tutorial.transform),
			countdownText = Scene.Add<Text>("Countdown", tutorial.transform),
		});

		var raptor = Scene.Node("Raptor", root, typeof(PhotonView), typeof(WorldDinosaur), typeof(DinoSounds));
		raptor.transform.position = new Vector3(12, 0, 4);
		world.raptor = raptor.GetComponent<DinoSounds>();
		Scene.Wire(world.raptor, new
		{
			attackSound = GameSound.Gameplay_Grenade_Bounce,
			stepSound = GameSound.Gameplay_ParachuteClose,
			startVolume = 0.8f,
			deathVolume = 0.5f,
		});

		world.tools = Scene.Node("WizTools", root, typeof(WizToolsObj)).GetComponent<WizToolsObj>();
		return world;
	}
}
