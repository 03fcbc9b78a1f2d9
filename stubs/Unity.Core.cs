// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, the lifecycle and a small
// frame loop (EngineLoop) that does what the player loop does for these scripts. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Destruction happens at once, whereas Unity waits until the end of the frame. A Transform
		/// is only flagged here, whereas Unity refuses to destroy one.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (Dead(obj)) return;
			if (obj is GameObject g) g.Kill();
			else if (obj is Component c && !(c is Transform)) c.Kill();
			else obj.destroyed = true;
		}

		public static void DestroyImmediate(Object obj) => Destroy(obj);
		/// <summary>
		/// This does nothing, and EngineLoop.Reset destroys every object anyway, whereas Unity
		/// keeps marked objects across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>
		/// The copy keeps the original's name, whereas Unity appends (Clone).
		/// </summary>
		public static GameObject Instantiate(GameObject original) => original.Clone(original.transform.position, original.transform.rotation);
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => original.Clone(position, rotation);
		public static T[] FindObjectsOfType<T>() =>
			GameObject.all.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static bool loadingPrefab;
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, template;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name = "GameObject", params Type[] components)
		{
			this.name = name;
			template = loadingPrefab;
			if (!template) all.Add(this);
			var t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			t.go = this;
			this.components.Add(t);
			foreach (var c in components)
				if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !template && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy) b.Activate();
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(components.OfType<T>());
			foreach (var child in transform.children.ToArray()) child.gameObject.Collect(list, includeInactive);
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Propagate(!was);
		}

		internal void Propagate(bool on)
		{
			foreach (var c in components.ToArray())
			{
				if (on != activeInHierarchy) return;
				if (c is Behaviour b) { if (on) b.Activate(); else b.Deactivate(); }
			}
			foreach (var child in transform.children.ToArray())
				if (child.gameObject.active) child.gameObject.Propagate(on);
		}

		internal void Kill()
		{
			if (activeInHierarchy) { active = false; Propagate(false); }
			foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
			foreach (var c in components.Skip(1).ToArray()) c.Kill();
			transform.parent?.children.Remove(transform);
			transform.destroyed = true;
			all.Remove(this);
			destroyed = true;
		}

		internal GameObject Clone(Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(null, map);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform))
					foreach (var f in SerializedFields(from.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.SetActive(active);
			return copy;
		}

		GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { tag = tag, layer = layer, active = parent != null && active };
			map[this] = g;
			map[transform] = g.transform;
			if (parent != null) g.transform.SetParent(parent, false);
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.transform.localScale = transform.localScale;
			foreach (var c in components.Skip(1)) map[c] = g.AddComponent(c.GetType());
			foreach (var child in transform.children) child.gameObject.CloneTree(g.transform, map);
			return g;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
						yield return f;
		}

		/// <summary>
		/// Object references and arrays are remapped into the copy, but a List field stays shared
		/// with the original, whereas Unity gives the clone its own list.
		/// </summary>
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (!(value is Array a)) return value;
			var copy = (Array)a.Clone();
			for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		internal virtual void Kill()
		{
			if (this is Behaviour b)
			{
				if (go.activeInHierarchy) b.Deactivate();
				if (b.awoken) b.Call("OnDestroy");
			}
			go.components.Remove(this);
			destroyed = true;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var v = Quaternion.Inverse(rotation) * (point - position);
			var s = lossyScale;
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			var pos = position;
			var rot = rotation;
			bool was = go.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (was != go.activeInHierarchy) go.Propagate(!was);
		}

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, started;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (awoken && go.activeInHierarchy) Call(value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled => m_Enabled && !destroyed && go.activeInHierarchy;

		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if (isActiveAndEnabled) Call("OnEnable");
		}

		internal void Deactivate()
		{
			if (awoken && m_Enabled) Call("OnDisable");
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// A message that returns IEnumerator, such as a coroutine Start, is invoked but its
		/// routine never runs, whereas Unity starts it as a coroutine. Methods that take parameters
		/// are never found here.
		/// </summary>
		internal void Call(string method)
		{
			var type = GetType();
			if (!methods.TryGetValue((type, method), out var m))
			{
				for (var t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, method)] = m;
			}
			m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine) => EngineLoop.Start(this, routine);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>The player loop: one call runs one frame. Reset unloads everything but PlayerPrefs (a fresh start).</summary>
	public static class EngineLoop
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public float wakeAt;
			public int wakeFrame;
		}

		internal static readonly List<Routine> routines = new List<Routine>();

		internal static void Start(MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				var e = r.stack.Peek();
				if (!e.MoveNext()) { r.stack.Pop(); continue; }
				if (e.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wakeAt = e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
				r.wakeFrame = Time.frameCount + 1;
				return;
			}
			routines.Remove(r);
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			GameObject.all.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

		/// <summary>
		/// Only Start and Update are sent here; there are no FixedUpdate or LateUpdate messages as
		/// in Unity's player loop.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.frameCount++;
			Time.time += deltaTime;
			Time.deltaTime = deltaTime;
			Time.smoothDeltaTime = Time.frameCount == 1 ? deltaTime : Time.smoothDeltaTime + (deltaTime - Time.smoothDeltaTime) * 0.2f;
			foreach (var b in Behaviours())
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					b.Call("Start");
				}
			foreach (var b in Behaviours())
				if (b.started && b.isActiveAndEnabled) b.Call("Update");
			foreach (var r in routines.ToArray())
			{
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (routines.Contains(r) && Time.frameCount >= r.wakeFrame && Time.time >= r.wakeAt - 1e-5f) Step(r);
			}
			foreach (var cam in Object.FindObjectsOfType<Camera>())
				if (cam.enabled) cam.Render();
		}

		public static void Run(float seconds, float deltaTime = 1 / 30f)
		{
			for (float t = deltaTime / 2; t < seconds; t += deltaTime) RunFrame(deltaTime);
		}

		public static void Reset()
		{
			foreach (var g in GameObject.all.ToArray())
			{
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			routines.Clear();
			Time.time = Time.deltaTime = Time.smoothDeltaTime = 0;
			Time.frameCount = 0;
			AudioSource.played.Clear();
			PhotonNetwork.Reset();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public static class Debug
	{
		/// <summary>
		/// This writes to standard output rather than to the Unity log.
		/// </summary>
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
	}
}
