// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): a plain scene of objects with the script lifecycle, messages, coroutines and Invoke.
// It renders nothing; EngineHost does the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : false; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// ToString gives only the name here, while Unity's ToString also appends the type in
		/// parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original)
		{
			if (original is Component c) {
				GameObject copy = (GameObject)Instantiate(c.gameObject);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			GameObject go = (GameObject)original;
			GameObject clone = go.CloneTree(null);
			clone.name = go.name + "(Clone)";
			clone.transform.position = go.transform.position;
			if (EngineHost.loaded) clone.RefreshActive(false);
			return clone;
		}

		/// <summary>
		/// Destroy takes effect at once here: OnDisable runs, and the object is marked destroyed
		/// and leaves the scene before the call returns. Unity defers destruction to the end of the
		/// current frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (IsNull(o)) return;
			if (o is GameObject go) {
				go.transform.parent = null;
				go.DestroyTree();
			} else if (o is Component c) {
				if (c is Behaviour b && b.isActiveAndEnabled) EngineHost.Call(c, "OnDisable");
				EngineHost.Forget(c);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in EngineHost.scene.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t) return t;
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		bool activeLast;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			EngineHost.scene.Add(this);
			activeLast = EngineHost.loaded;
		}

		public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (EngineHost.loaded && !isAsset && activeInHierarchy) { activeLast = true; EngineHost.Wake(c); }
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children.ToArray()) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject go in Tree()) go.activeSelf = state;
			RefreshActive(true);
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject go in child.gameObject.Tree()) yield return go;
		}

		// Calls OnEnable/OnDisable (and Awake the first time) on every object whose activity changed.
		internal void RefreshActive(bool known)
		{
			if (!EngineHost.loaded || isAsset) return;
			foreach (GameObject go in Tree().ToArray()) {
				bool now = go.activeInHierarchy;
				if (known && now == go.activeLast) continue;
				go.activeLast = now;
				foreach (Component c in go.components.ToArray()) {
					if (now) EngineHost.Wake(c);
					else if (c is Behaviour b && b.enabled) { EngineHost.Call(c, "OnDisable"); EngineHost.StopRoutines(c); }
				}
			}
		}

		internal GameObject CloneTree(Transform parent)
		{
			GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			copy.transform.SetParentRaw(parent);
			foreach (Component c in components.Skip(1)) {
				Component cc = c.CloneFor(copy);
				copy.components.Add(cc);
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.CloneTree(copy.transform);
			return copy;
		}

		internal void DestroyTree()
		{
			foreach (GameObject go in Tree().ToArray()) {
				bool wasActive = go.activeInHierarchy && EngineHost.loaded;
				foreach (Component c in go.components.ToArray()) {
					if (wasActive && c is Behaviour b && b.enabled) EngineHost.Call(c, "OnDisable");
					EngineHost.Forget(c);
					c.destroyed = true;
				}
				go.destroyed = true;
				EngineHost.scene.Remove(go);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= EngineHost.Call(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject go in Tree().ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						received |= EngineHost.Call(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
		}

		/// <summary>
		/// The name is compared whole, so a name holding '/' does not walk the hierarchy as a path,
		/// as it does in Unity.
		/// </summary>
		public static GameObject Find(string name)
		{
			return EngineHost.scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws; any
		/// string is accepted as a tag here.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return EngineHost.scene.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		internal virtual Component CloneFor(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (!EngineHost.loaded || !awoken || !gameObject.activeInHierarchy) return;
				EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object wait;
		internal int frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this };
			co.stack.Push(routine);
			EngineHost.routines.Add(co);
			EngineHost.Resume(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, false);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Pending { owner = this, method = methodName, due = Time.time + time });
		}

		public void CancelInvoke()
		{
			EngineHost.invokes.RemoveAll(p => p.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.invokes.RemoveAll(p => p.owner == this && p.method == methodName);
		}
	}
}
