// Stand-in for the Unity engine (UnityEngine): the frame loop, scenes, coroutines, time, input and the
// application's settings. Host is not Unity's API: it is how the Player and the tests do Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		public static readonly List<Touch> touches = new List<Touch>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		// The scenes that only an asset bundle holds, and those of the bundles loaded since the start.
		static readonly HashSet<string> bundled = new HashSet<string>();
		internal static readonly HashSet<string> loaded = new HashSet<string>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static double last;
		static string pending;
		static AsyncOperation pendingOperation;

		public static string activeScene { get; private set; }

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public Func<bool> ready;
		}

		public static void Register(string sceneName, Action build, bool inBundle = false) {
			builders[sceneName] = build;
			if (inBundle)
				bundled.Add(sceneName);
		}

		// The app starts at the named scene: no bundle is loaded yet.
		public static void Open(string sceneName) {
			loaded.Clear();
			Build(sceneName);
		}

		// Destroys the scene's objects and builds the named scene.
		static void Build(string sceneName) {
			foreach (GameObject g in scene.ToList())
				g.Kill();
			activeScene = sceneName;
			builders[sceneName]();
		}

		public static void MakeAsset(GameObject root) {
			foreach (GameObject g in root.Tree())
				scene.Remove(g);
		}

		public static void Frame() {
			double now = clock.Elapsed.TotalSeconds;
			Time.deltaTime = (float)(now - last);
			Time.time += Time.deltaTime;
			last = now;
			foreach (MonoBehaviour s in Scripts())
				Awake(s);
			foreach (MonoBehaviour s in Scripts().Where(s => !s.started)) {
				s.started = true;
				if (Call(s, "Start") is IEnumerator routine)
					s.StartCoroutine(routine);
			}
			foreach (MonoBehaviour s in Scripts().Where(s => s.started))
				Call(s, "Update");
			foreach (Animator a in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
				a.Tick();
			foreach (Routine r in routines.ToList())
				Step(r);
			foreach (MonoBehaviour s in Scripts().Where(s => s.started))
				Call(s, "OnGUI");
			touches.Clear();
			if (pending != null) {
				string name = pending;
				pending = null;
				Safe(() => Build(name));
				pendingOperation.isDone = true;
			}
		}

		// As in Unity, a scene that a bundle holds opens only once that bundle is loaded.
		internal static AsyncOperation Load(string sceneName) {
			if (bundled.Contains(sceneName) && !loaded.Contains(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because its AssetBundle has not been loaded.");
				return null;
			}
			pending = sceneName;
			return pendingOperation = new AsyncOperation();
		}

		internal static IEnumerable<GameObject> Live() => scene.Where(g => g.activeInHierarchy).ToList();

		static IEnumerable<MonoBehaviour> Scripts() =>
			Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled).ToList().Where(s => s);

		internal static void Awake(MonoBehaviour script) {
			if (!script.awoken) {
				script.awoken = true;
				Call(script, "Awake");
			}
		}

		// Calls a script's method by name, as Unity calls its messages; an exception is logged and the frame goes on.
		internal static object Call(MonoBehaviour script, string method) {
			MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			object result = null;
			if (m != null)
				Safe(() => result = m.Invoke(script, null));
			return result;
		}

		public static void Safe(Action action) {
			try {
				action();
			} catch (Exception e) {
				if (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n')[0]);
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
			Routine r = new Routine { owner = owner, body = body, ready = () => true };
			routines.Add(r);
			Step(r);
		}

		// A coroutine runs until its next yield: null waits a frame, WaitForSeconds its time, WWW and
		// AsyncOperation until they are done. It ends with its object.
		static void Step(Routine r) {
			if (!r.owner) {
				routines.Remove(r);
				return;
			}
			if (!r.ready())
				return;
			bool more = false;
			Safe(() => more = r.body.MoveNext());
			if (!more) {
				routines.Remove(r);
				return;
			}
			object y = r.body.Current;
			float until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
			r.ready = y switch {
				WaitForSeconds _ => () => Time.time >= until,
				WWW www => () => www.isDone,
				AsyncOperation op => () => op.isDone,
				_ => () => true
			};
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
	}

	public static class Application {
		public static string persistentDataPath, dataPath, streamingAssetsPath;
		public static void LoadLevel(string name) => Host.Load(name);
		public static AsyncOperation LoadLevelAsync(string name) => Host.Load(name);
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Screen {
		public static int width, height;
	}

	public enum TouchPhase { Began }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static int touchCount => Host.touches.Count;
		public static Touch GetTouch(int index) => Host.touches[index];
	}
}
