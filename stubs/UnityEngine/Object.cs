// Stand-in for the Unity engine (UnityEngine): objects, game objects, transforms, components and scripts.
// Unity can't run here; this holds only what the scripts call, written from their calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Destruction happens at once here, while Unity delays it until after the current frame's
		/// updates.
		/// </summary>
		public static void Destroy(Object o) {
			if (o is GameObject g) {
				g.transform.SetParent(null);
				g.Kill();
			} else if (o is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else if (o != null) {
				o.destroyed = true;
			}
		}

		// Copies a GameObject with its children and components; scripts on the copy get Awake at once.
		public static T Instantiate<T>(T original) where T : Object {
			// Only a GameObject can be copied here. Unity also copies a component, along with its
			// object.
			GameObject copy = ((GameObject)(Object)original).Copy(null);
			foreach (MonoBehaviour script in copy.GetComponentsInChildren<MonoBehaviour>())
				Host.Awake(script);
			return (T)(Object)copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.localRotation = rotation;
			return copy;
		}

		public static Object[] FindObjectsOfType(Type type) {
			Component[] found = Host.Live().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
			Array array = Array.CreateInstance(type, found.Length);
			Array.Copy(found, array, found.Length);
			return (Object[])array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.scene.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
		/// scripts.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		public static GameObject Find(string name) => Host.Live().FirstOrDefault(g => g.name == name);

		internal IEnumerable<GameObject> Tree() => transform.children.ToList().SelectMany(t => t.gameObject.Tree()).Prepend(this);

		internal void Kill() {
			foreach (GameObject g in Tree()) {
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
				Host.scene.Remove(g);
			}
		}

		internal GameObject Copy(Transform parent) {
			GameObject copy = new GameObject(name) { activeSelf = activeSelf };
			copy.transform.SetParent(parent);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components.Where(c => !(c is Transform))) {
				Component k = c.Clone();
				k.gameObject = copy;
				copy.components.Add(k);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copy.transform);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		/// <summary>
		/// Read-only here, while in Unity setting a component's name renames its GameObject.
		/// </summary>
		public new string name => gameObject.name;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		internal virtual Component Clone() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		internal override Component Clone() {
			MonoBehaviour copy = (MonoBehaviour)base.Clone();
			copy.awoken = copy.started = false;
			return copy;
		}

		/// <summary>
		/// Returns nothing here, while Unity returns a Coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.Call(this, methodName));
		public static void print(object message) => Debug.Log(message);
	}

	// Position is the parent's position plus localPosition: nothing here turns or scales a child.
	public sealed class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		/// <summary>
		/// The parent can only be changed through SetParent here, while Unity's parent property
		/// also has a setter.
		/// </summary>
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public void SetParent(Transform newParent) {
			Vector3 world = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = world;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}
}
