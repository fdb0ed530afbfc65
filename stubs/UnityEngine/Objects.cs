// A stand-in for the Unity engine, written for this project (the engine can't run here): objects,
// components, transforms and messages, with only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		// As in the engine, an object that has been destroyed compares equal to null.
		public static bool operator ==(Object a, Object b) {
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return RuntimeHelpers.GetHashCode(this);
		}

		static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be copied here: any other Object fails the cast, unlike Unity,
			// which also instantiates components.
			return Engine.Copy((GameObject)original, position, rotation);
		}

		public static void Destroy(Object obj) {
			// Engine.Destroy casts to GameObject, so a component passed here throws once the frame
			// ends, unlike Unity, which removes just that component.
			Engine.Destroy(obj);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		bool activeSelf = true;
		bool activeInScene;
		int activeChecked = -1;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			AddComponent(typeof(Transform));
			Engine.Add(this);
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool active {
			get { return activeSelf; }
			set {
				activeSelf = value;
				Engine.activeVersion++;
			}
		}

		internal bool activeInHierarchy {
			get {
				if (activeChecked != Engine.activeVersion) {
					activeInScene = activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
					activeChecked = Engine.activeVersion;
				}
				return activeInScene;
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.requiredType) == null) {
					AddComponent(required.requiredType);
				}
			}
			return Attach((Component)Activator.CreateInstance(type, true));
		}

		internal Component Attach(Component component) {
			component.gameObject = this;
			components.Add(component);
			if (component is Collider collider) {
				Engine.colliders.Add(collider);
				Engine.version++;
			}
			return component;
		}

		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public void SendMessage(string methodName) {
			Send(methodName);
		}

		public void SendMessage(string methodName, object value) {
			Send(methodName, value);
		}

		/// <summary>
		/// A message that no behaviour takes is dropped silently here, while Unity by default logs
		/// an error for a missing receiver.
		/// </summary>
		void Send(string methodName, params object[] args) {
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				Engine.Invoke(behaviour, methodName, args);
			}
		}

		public static GameObject Find(string name) {
			// Only the whole name matches here, unlike Unity, where a name containing / is
			// followed as a path through the hierarchy.
			return Engine.Objects().FirstOrDefault(g => g.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.Objects().Where(g => g.tag == tag).ToArray();
		}

		/// <summary>
		/// A tag that is not defined gives null here, and an empty array in FindGameObjectsWithTag,
		/// unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.Objects().FirstOrDefault(g => g.tag == tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		/// <summary>
		/// Only the getter is overridden, so setting a component's name changes a separate field
		/// here, unlike Unity, where it renames the GameObject.
		/// </summary>
		public override string name {
			get { return gameObject.name; }
		}

		public Component GetComponent(string type) {
			return gameObject.GetComponent(type);
		}

		public Component GetComponent(Type type) {
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value) {
			gameObject.SendMessage(methodName, value);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public static void print(object message) {
			Debug.Log(message);
		}
	}

	public class Transform : Component {
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		Vector3 scale = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		int changed;

		internal void Changed() {
			changed = ++Engine.version;
		}

		// When this transform or one above it last changed.
		internal int LastChange() {
			return parent == null ? changed : Math.Max(changed, parent.LastChange());
		}

		// Setting the parent keeps the world position and rotation, as in the engine.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
				Engine.activeVersion++;
			}
		}

		public Vector3 localScale {
			get { return scale; }
			set {
				scale = value;
				Changed();
			}
		}

		internal Vector3 lossyScale {
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
			set {
				Changed();
				if (parent == null) {
					localPosition = value;
				} else {
					Vector3 scale = parent.lossyScale;
					Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
					localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
				}
			}
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set {
				localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
				Changed();
			}
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Transform FindChild(string name) {
			return children.FirstOrDefault(c => c.name == name);
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public int GetChildCount() {
			return children.Count;
		}

		public void LookAt(Transform target) {
			Vector3 direction = target.position - position;
			if (direction != Vector3.zero) {
				rotation = Quaternion.LookRotation(direction);
			}
		}

		// Turns by the given angles in degrees about the object's own axes.
		public void Rotate(Vector3 eulerAngles) {
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
			Changed();
		}
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class Renderer : Component {
		public Material material;
	}

	public class Material : Object {
		public Material(string name) {
			this.name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public readonly Type requiredType;

		public RequireComponent(Type requiredType) {
			this.requiredType = requiredType;
		}
	}

	// Only named by the scripts (as an alias); never placed on a field.
	public class RangeAttribute : Attribute {
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}
}
