// Stand-in for the Unity engine's built-in components (UnityEngine, UnityEngine.UI, TMPro): they keep
// their state so that scripts and tests can see it; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		bool customCulling;
		Matrix4x4 culling;

		/// <summary>
		/// The projection is fixed here: a 60 degree field of view, a 16:9 aspect and clip planes
		/// at 0.3 and 1000. Unity computes it from the camera's own settings.
		/// </summary>
		public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(60, 16f / 9, 0.3f, 1000);
		public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.Rotate(Quaternion.Inverse(transform.rotation)) * Matrix4x4.Translate(-transform.position);
		public Matrix4x4 cullingMatrix
		{
			get => customCulling ? culling : projectionMatrix * worldToCameraMatrix;
			set { customCulling = true; culling = value; }
		}
		public void ResetCullingMatrix() => customCulling = false;

		/// <summary>The matrix that the last rendered frame culled with.</summary>
		public Matrix4x4 lastCullingMatrix { get; private set; }

		internal void Render()
		{
			var scripts = gameObject.GetComponents<MonoBehaviour>();
			foreach (var s in scripts) if (s.isActiveAndEnabled) s.Call("OnPreCull");
			lastCullingMatrix = cullingMatrix;
			foreach (var s in scripts) if (s.isActiveAndEnabled) s.Call("OnPreRender");
		}
	}

	public class Canvas : Behaviour { public Camera worldCamera; }
	public class CanvasGroup : Behaviour { public float alpha = 1; }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		public bool receiveShadows = true;
		Material instance;
		public Material material => instance ?? (instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material("Default-Material"));
		Bounds? custom; // Unity 2021.2+: setting bounds overrides the computed ones
		public Bounds bounds { get => custom ?? new Bounds(transform.position, transform.lossyScale); set => custom = value; }
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component { public bool enabled = true; }
	public class SphereCollider : Collider { }
	public class BoxCollider : Collider { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Material(string name) { this.name = name; }
		/// <summary>
		/// This copies only the name and the main texture, whereas Unity's copy takes the shader
		/// and all properties.
		/// </summary>
		public Material(Material source) : this(source.name) { mainTexture = source.mainTexture; }
	}

	public class Texture : Object { }
	/// <summary>
	/// Width and height are ignored, whereas Unity's texture keeps them.
	/// </summary>
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }
	public class Sprite : Object { }
	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// withChildren is ignored, so child systems are not started, unlike Unity.
		/// </summary>
		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() => isPlaying = true;
	}

	/// <summary>States, the triggers that move between them and the events of their animations (a stand-in for an animator controller asset).</summary>
	public class RuntimeAnimatorController : Object
	{
		internal readonly string defaultState;
		internal readonly List<string[]> transitions = new List<string[]>();
		internal readonly List<(string state, string method, object argument)> events = new List<(string, string, object)>();
		public RuntimeAnimatorController(string defaultState) { this.defaultState = defaultState; }
		public RuntimeAnimatorController AddTransition(string from, string trigger, string to)
		{
			transitions.Add(new[] { from, trigger, to });
			return this;
		}

		/// <summary>
		/// An animation event: when the state is entered, the method is called, with the argument if one is
		/// given, on the components of the Animator's object (as SendMessage does).
		/// </summary>
		public RuntimeAnimatorController AddEvent(string state, string method, object argument = null)
		{
			events.Add((state, method, argument));
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) => state == name;
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string state;

		string State => state ?? (state = runtimeAnimatorController?.defaultState);

		/// <summary>
		/// Transitions are taken at once inside this call and chained while triggers still match,
		/// whereas Unity's Animator evaluates them in its own update. Bools and integers never
		/// drive a transition here.
		/// </summary>
		public void SetTrigger(string name)
		{
			triggers.Add(name);
			for (bool moved = true; moved && runtimeAnimatorController != null;)
			{
				var t = runtimeAnimatorController.transitions.FirstOrDefault(x => (x[0] == "Any" || x[0] == State) && triggers.Contains(x[1]));
				moved = t != null;
				if (moved)
				{
					triggers.Remove(t[1]);
					state = t[2];
					SendEvents(state);
				}
			}
		}

		void SendEvents(string entered)
		{
			foreach (var e in runtimeAnimatorController.events)
			{
				if (e.state != entered)
				{
					continue;
				}
				foreach (var c in gameObject.GetComponents<MonoBehaviour>())
				{
					c.GetType().GetMethod(e.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, e.argument == null ? null : new[] { e.argument });
				}
			}
		}

		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = State };
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>
		/// Values are interpolated linearly between keys, whereas Unity's curve follows each key's
		/// tangents, so results between keys can differ.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>Plays nothing: each play is recorded in <see cref="played"/> so that a run can see it.</summary>
	public class AudioSource : Behaviour
	{
		public struct Played
		{
			public AudioClip clip;
			public float volume;
			public Vector3 position;
		}

		public static readonly List<Played> played = new List<Played>();

		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			played.Add(new Played { clip = clip, volume = volume, position = transform.position });
		}

		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) => played.Add(new Played { clip = clip, volume = volume * volumeScale, position = transform.position });
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) => played.Add(new Played { clip = clip, volume = volume, position = position });
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class LayoutElement : MonoBehaviour { }
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.MonoBehaviour { public string text = ""; }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
