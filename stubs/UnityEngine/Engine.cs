// A stand-in for the Unity engine, written for this project (the engine can't run here): the scene,
// its frame loop, copies and destroys, level loads, time and input. Engine itself is the part that
// the start program drives: it registers the scenes, makes prefabs, sets input and steps frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public static class Engine {
		public const float StepSeconds = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<GameObject> destroyQueue = new List<GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static string pendingLevel;

		// Count the changes of transforms, and of active flags and parents, so that what depends on
		// them is worked out again only after one.
		internal static int version, activeVersion;

		public static string sceneName { get; private set; }

		public static void Register(string name, Action build) {
			scenes[name] = build;
		}

		// Clears everything, kept objects too, and builds the named scene.
		public static void Start(string name) {
			foreach (GameObject go in objects.ToList()) {
				Remove(go);
			}
			destroyQueue.Clear();
			pendingLevel = null;
			axes.Clear();
			Time.timeScale = 1;
			Load(name);
		}

		// Takes an object and its children out of the scene: not found, not updated, no physics.
		public static GameObject Prefab(GameObject go) {
			objects.Remove(go);
			foreach (Component component in go.components) {
				colliders.Remove(component as Collider);
			}
			version++;
			foreach (Transform child in go.transform.children) {
				Prefab(child.gameObject);
			}
			return go;
		}

		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		internal static float Axis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		public static IEnumerable<GameObject> Objects() {
			return objects.Where(g => g.activeInHierarchy);
		}

		internal static void Add(GameObject go) {
			objects.Add(go);
		}

		public static void Wait(float seconds) {
			for (int i = (int)Math.Round(seconds / StepSeconds); i > 0; i--) {
				Step();
			}
		}

		public static void Step() {
			List<MonoBehaviour> fresh;
			while ((fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0) {
				foreach (MonoBehaviour behaviour in fresh) {
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started).ToList()) {
				Call(behaviour, "FixedUpdate");
			}
			Physics.Triggers();
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started).ToList()) {
				Call(behaviour, "Update");
			}
			foreach (GameObject go in destroyQueue.ToList()) {
				Remove(go);
			}
			destroyQueue.Clear();
			axes.Clear();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in objects.ToList()) {
					if (!Root(go).kept) {
						Remove(go);
					}
				}
				Load(level);
			}
		}

		static void Load(string name) {
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Console.Error.WriteLine("Level '" + name + "' couldn't be loaded: it is not registered.");
				return;
			}
			sceneName = name;
			build();
		}

		static GameObject Root(GameObject go) {
			return go.transform.parent == null ? go : Root(go.transform.parent.gameObject);
		}

		static IEnumerable<MonoBehaviour> Behaviours() {
			return Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void Keep(Object obj) {
			Root((GameObject)obj).kept = true;
		}

		internal static void Destroy(Object obj) {
			if (!ReferenceEquals(obj, null)) {
				destroyQueue.Add((GameObject)obj);
			}
		}

		static void Remove(GameObject go) {
			if (go.destroyed) {
				return;
			}
			foreach (Transform child in go.transform.children.ToList()) {
				Remove(child.gameObject);
			}
			Transform parent = go.transform.parent;
			if (!ReferenceEquals(parent, null)) {
				parent.children.Remove(go.transform);
			}
			go.destroyed = true;
			foreach (Component component in go.components) {
				component.destroyed = true;
				colliders.Remove(component as Collider);
			}
			version++;
			objects.Remove(go);
		}

		// A frame-loop call: like the engine, an exception is logged and the game goes on.
		internal static void Call(MonoBehaviour behaviour, string methodName, params object[] args) {
			try {
				Invoke(behaviour, methodName, args);
			} catch (Exception e) {
				Console.Error.WriteLine(e.GetType().Name + " in " + behaviour.GetType().Name + "." + methodName + ": " + e.Message);
			}
		}

		// Calls the method of that name and parameter count, public or not, when the behaviour has one.
		internal static void Invoke(MonoBehaviour behaviour, string methodName, object[] args) {
			Type type = behaviour.GetType();
			var key = (type, methodName, args.Length);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				for (Type t = type; method == null && t != null; t = t.BaseType) {
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
				}
				methods[key] = method;
			}
			if (method == null) {
				return;
			}
			try {
				method.Invoke(behaviour, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// Instantiate: copies the hierarchy and the public fields, as the engine copies what it
		// serializes; fields that point into the original point into the copy.
		internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component from && !(from is Transform)) {
					for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
						foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
							object value = field.GetValue(from);
							Object target;
							if (value is Object reference && map.TryGetValue(reference, out target)) {
								value = target;
							}
							field.SetValue(pair.Value, value);
						}
					}
				}
			}
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			if (parent != null) {
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component component in original.components.Where(c => !(c is Transform))) {
				map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
			}
			foreach (Transform child in original.transform.children) {
				CopyTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}
	}

	public static class Application {
		public static void LoadLevel(string name) {
			Engine.pendingLevel = name;
		}

		public static void DontDestroyOnLoad(Object target) {
			Engine.Keep(target);
		}
	}

	public static class Time {
		public static float timeScale = 1;

		public static float deltaTime {
			get { return Engine.StepSeconds * timeScale; }
		}
	}

	public static class Input {
		public static float GetAxis(string axisName) {
			return Engine.Axis(axisName);
		}
	}
}
