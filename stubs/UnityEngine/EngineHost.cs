// Stand-in for the Unity engine's player loop: what a host needs to load the scene built in code,
// step frames (Start, FixedUpdate, Update, coroutines, Invoke), press keys, choose the platform and
// screen, and clear the scene. Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Pending { public MonoBehaviour owner; public string method; public float due; }

		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static bool loaded;
		internal static int frame;
		static float fixedTime;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static bool HasQuit { get; internal set; }

		/// <summary>Runs Awake and OnEnable on every active component, as when the engine loads a scene.</summary>
		public static void LoadScene()
		{
			loaded = true;
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && go.transform.parent == null) go.RefreshActive(false);
		}

		public static void Step(float seconds = 1f / 60f)
		{
			frame++;
			Time.Advance(seconds);
			List<Behaviour> fresh;
			while ((fresh = Live().Where(b => !b.started && b.enabled).ToList()).Count > 0)
				foreach (Behaviour b in fresh)
					if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime) {
				fixedTime -= Time.fixedDeltaTime;
				foreach (Behaviour b in Live()) if (b.isActiveAndEnabled) Call(b, "FixedUpdate");
			}
			// Only Start, FixedUpdate and Update run each step; Unity also calls LateUpdate, OnGUI
			// and other per-frame messages, which this loop never sends.
			foreach (Behaviour b in Live()) if (b.isActiveAndEnabled) Call(b, "Update");
			foreach (Coroutine co in routines.ToArray()) if (!co.done && Ready(co)) Resume(co);
			routines.RemoveAll(co => co.done);
			foreach (Pending p in invokes.Where(p => p.due <= Time.time).ToArray())
				if (p.owner && p.owner.gameObject.activeInHierarchy && invokes.Remove(p)) Call(p.owner, p.method);
			Input.EndFrame();
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void SetDataPath(string folder) { Application.persistentDataPath = folder; PlayerPrefs.Reload(); }

		/// <summary>Finds an object by name, active or not.</summary>
		public static GameObject Find(string name) { return scene.FirstOrDefault(go => go.name == name); }

		/// <summary>Destroys the whole scene and resets time, input and the loaded saved data.</summary>
		public static void Clear()
		{
			foreach (GameObject go in scene.ToArray()) if (!go.destroyed && go.transform.parent == null) go.DestroyTree();
			scene.Clear();
			routines.Clear();
			invokes.Clear();
			loaded = false;
			HasQuit = false;
			frame = 0;
			fixedTime = 0;
			Time.Reset();
			Input.EndFrame();
			PlayerPrefs.Reload();
		}

		static IEnumerable<Behaviour> Live()
		{
			foreach (GameObject go in scene.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is Behaviour b && !b.destroyed) yield return b;
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (!c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		internal static void Forget(Component c)
		{
			StopRoutines(c);
			invokes.RemoveAll(p => ReferenceEquals(p.owner, c));
		}

		internal static void StopRoutines(Component c) { routines.ForEach(co => { if (ReferenceEquals(co.owner, c)) co.done = true; }); }

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg ? 1 : 0);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				MethodInfo[] all = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = all.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? all.FirstOrDefault();
			}
			return methods[key] = found;
		}

		/// <summary>Calls a method by name as the engine does for messages; false when there is none.</summary>
		internal static bool Call(Component c, string name, object arg = null, bool message = false)
		{
			MethodInfo m = FindMethod(c.GetType(), name, arg != null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try {
				object result = m.Invoke(m.IsStatic ? null : c, args);
				if (message && result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
			}
			return true;
		}

		static bool Ready(Coroutine co)
		{
			// A coroutine whose object is inactive only waits here and resumes once the object is
			// active again; Unity stops an object's coroutines when the object is deactivated.
			if (!co.owner || !co.owner.gameObject.activeInHierarchy) return false;
			switch (co.wait) {
				case WaitForSeconds w: return Time.time >= w.until;
				case WWW www: return www.isDone;
				default: return frame > co.frame;
			}
		}

		internal static void Resume(Coroutine co)
		{
			try {
				while (co.stack.Count > 0) {
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext()) { co.stack.Pop(); continue; }
					if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
					co.wait = top.Current;
					co.frame = frame;
					if (co.wait is WaitForSeconds w) w.until = Time.time + w.seconds;
					return;
				}
			} catch (Exception e) {
				Debug.LogError(e.ToString());
			}
			co.done = true;
		}
	}
}
