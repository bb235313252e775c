// Stand-in for the Unity engine (UnityEngine): the player loop (life cycle messages, coroutines, Invoke,
// Destroy at the end of the frame), scenes, Time (the fixed step inside FixedUpdate), Application, Screen,
// PlayerPrefs (written when the app quits) and keyboard input.
// Engine is the stand-in's own machinery: the host (example/) steps frames and loads scenes through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly HashSet<GameObject> persistent = new HashSet<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static float fixedAccumulator;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		internal static bool loading;

		/// <summary>Where Debug.Log and the stand-in's prints go.</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>Builds a scene's root objects by name; set by the host.</summary>
		public static Action<string> SceneBuilder;
		public static string ActiveScene { get; private set; }
		public static int FrameCount { get; private set; }

		internal static void Print(string s) { if (Output != null) Output(s); }

		/// <summary>The exceptions of scripts that the player loop caught, as Unity's console shows them.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
		}

		/// <summary>Forgets every object and timer: a fresh start of the player (tests use it).</summary>
		public static void Reset()
		{
			foreach (GameObject r in roots.ToList()) DestroyNow(r);
			roots.Clear(); persistent.Clear(); coroutines.Clear(); timed.Clear(); destroyQueue.Clear();
			pendingScene = null; pendingOperation = null; ActiveScene = null; fixedAccumulator = 0; Exceptions.Clear();
			Time.Reset(); Input.Reset(); Resources.ClearCache(); PlayerPrefs.Forget(); EventSystems.EventSystem.current = null;
			Random.rng = new System.Random(1); // every start rolls the same dice
		}

		public static IEnumerable<GameObject> Roots { get { return roots.ToList(); } }

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		internal static void SetAsset(GameObject go, bool asset)
		{
			go.isAsset = asset;
			if (asset) roots.Remove(go);
			foreach (Transform c in go.tr.children) SetAsset(c.gameObject, asset);
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			foreach (GameObject r in roots.ToList())
				foreach (GameObject go in Walk(r)) yield return go;
		}
		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.tr.children.ToList())
				foreach (GameObject g in Walk(c.gameObject)) yield return g;
		}

		/// <summary>Finds a scene object by its path of names from a root ("Canvas/Panel/Button").</summary>
		/// A name may end in #n for the n-th (from 0) of several objects of that name.
		public static GameObject FindPath(string path)
		{
			Transform found = FindPath(roots.Where(r => !r.destroyed).Select(r => r.tr).ToList(), path.Trim('/'));
			return found == null ? null : found.gameObject;
		}

		/// <summary>Walks a path of names down from the given objects; "" is no step.</summary>
		internal static Transform FindPath(IEnumerable<Transform> level, string path)
		{
			Transform found = null;
			foreach (string part in path.Split('/'))
			{
				int hash = part.LastIndexOf('#'), index = 0;
				string name = part;
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) name = part.Substring(0, hash);
				found = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
				if (found == null) return null;
				level = found.children;
			}
			return found;
		}

		public static string PathOf(GameObject go)
		{
			string p = go.name;
			for (Transform t = go.tr.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		// ---- life cycle ----

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			methodCache[key] = m;
			return m;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name) != null; }

		/// <summary>Sends a Unity message (Awake, Update, OnTriggerEnter, ...) to one script, if it has it.</summary>
		public static object Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			object result;
			try
			{
				result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				// As Unity does: the exception is logged and the player loop goes on.
				LogException(e.InnerException);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && (name == "Start" || name.StartsWith("On"))) StartCoroutine(mb, routine);
			return result;
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || loading) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
			if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable", null);
		}

		internal static void Activate(GameObject go)
		{
			if (loading) return;
			foreach (GameObject g in Walk(go).Where(g => g.activeInHierarchy).ToList())
				foreach (Component c in g.components.ToList()) Awaken(c);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (GameObject g in Walk(go).Where(g => g.activeInHierarchy).ToList())
			{
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					if (mb.enabled && mb.awoken) Call(mb, "OnDisable", null);
				coroutines.RemoveAll(co => co.owner.go == g);
			}
		}

		static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in AllSceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		// A script destroyed in the frame it was made in never starts.
		static void StartNewScripts()
		{
			foreach (MonoBehaviour mb in LiveScripts())
				if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled && !destroyQueue.Contains(mb)) { mb.started = true; Call(mb, "Start", null); }
		}

		// The frame's updates reach started scripts only: one made during the frame starts before its first update.
		static void SendUpdate(string message)
		{
			StartNewScripts();
			foreach (MonoBehaviour mb in LiveScripts())
				if (mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy && Has(mb, message)) Call(mb, message, null);
		}

		static void Send(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in LiveScripts())
				if (!mb.destroyed && mb.enabled && mb.go.activeInHierarchy && Has(mb, message)) Call(mb, message, arg);
		}

		/// <summary>The app goes to the background and comes back: OnApplicationPause(true), then (false).</summary>
		public static void PauseAndResume()
		{
			Send("OnApplicationPause", true);
			Step();
			Send("OnApplicationPause", false);
			Step();
		}

		/// <summary>Runs one frame of the player loop with a fixed delta time.</summary>
		public static void Step()
		{
			fixedAccumulator += Time.deltaTime;
			// As in Unity, Time.deltaTime is the fixed step inside the fixed updates.
			Time.inFixedStep = true;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				SendUpdate("FixedUpdate");
				Physics.Simulate();
				Resume(co => co.waiting is WaitForFixedUpdate);
			}
			Time.inFixedStep = false;

			SendUpdate("Update");
			Resume(co => (co.waiting == null && co.frame < FrameCount) || (co.waiting is WaitForSeconds && ((WaitForSeconds)co.waiting).until <= Time.time)
				|| (co.waiting is AsyncOperation && ((AsyncOperation)co.waiting).isDone) || (co.waiting is Coroutine && ((Coroutine)co.waiting).done));
			foreach (KeyValuePair<float, Action> t in timed.Where(t => t.Key <= Time.time).ToList())
			{
				timed.Remove(t);
				try { t.Value(); } catch (Exception e) { LogException(e); }
			}
			SendUpdate("LateUpdate");
			Resume(co => co.waiting is WaitForEndOfFrame);
			FlushDestroyed();

			if (pendingScene != null) LoadPendingScene();
			Time.Advance();
			FrameCount++;
		}

		/// <summary>The app quits: OnApplicationQuit to every script, then the PlayerPrefs are written, as Unity does.</summary>
		public static void Quit()
		{
			Send("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Steps frames for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
			for (int i = 0; i < frames; i++) Step();
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (routine == null || c.stack.Contains(routine))).ToList())
				co.stopped = true;
		}

		static void Advance(Coroutine co)
		{
			while (!co.stopped && co.stack.Count > 0)
			{
				if (Object.IsNull(co.owner) || !co.owner.go.activeInHierarchy) { co.stopped = true; break; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.stopped = true; break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) ((WaitForSeconds)y).until = Time.time + ((WaitForSeconds)y).seconds;
				co.waiting = y;
				co.frame = FrameCount;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.stopped || Object.IsNull(co.owner)) { coroutines.Remove(co); co.done = true; continue; }
				if (ready(co))
				{
					co.waiting = null;
					Advance(co);
				}
			}
		}

		// An Invoke waiting in the timers: the timer's action is its Run, so CancelInvoke finds it there.
		class Invocation
		{
			internal MonoBehaviour mb;
			internal string method;
			internal void Run() { if (!Object.IsNull(mb)) Call(mb, method, null); }
		}
		internal static void Invoke(MonoBehaviour mb, string method, float delay)
		{
			After(delay, new Invocation { mb = mb, method = method }.Run);
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			timed.RemoveAll(t => t.Value.Target is Invocation && ReferenceEquals(((Invocation)t.Value.Target).mb, mb) && ((Invocation)t.Value.Target).method == method);
		}
		/// <summary>Runs an action after a delay in game time (the stand-in's own timers).</summary>
		public static void After(float delay, Action action) { timed.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

		// ---- destruction ----

		internal static void Destroy(Object obj, float delay)
		{
			if (Object.IsNull(obj)) return;
			if (delay > 0) { After(delay, () => Destroy(obj, 0)); return; }
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		static void FlushDestroyed()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go == null && obj is Transform) go = ((Transform)obj).gameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (GameObject g in Walk(go).Reverse().ToList())
				{
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
						if (mb.awoken) Call(mb, "OnDestroy", null);
					foreach (Component c in g.components) { c.destroyed = true; Physics.Forget(c); }
					g.destroyed = true;
				}
				if (go.tr.parent != null) go.tr.parent.children.Remove(go.tr);
				roots.Remove(go);
				persistent.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.enabled && mb.awoken && mb.go.activeInHierarchy) Call(mb, "OnDisable", null);
				if (mb != null && mb.awoken) Call(mb, "OnDestroy", null);
				comp.destroyed = true;
				Physics.Forget(comp);
				comp.go.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		// ---- scenes ----

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>Destroys the scene's objects (all but DontDestroyOnLoad ones) and has the host build the named scene.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject r in roots.ToList())
				if (!persistent.Contains(r)) DestroyNow(r);
			ActiveScene = name;
			Print("[scene] " + name);
			// Like Unity loading a scene file: every object exists before the first Awake.
			loading = true;
			try { if (SceneBuilder != null) SceneBuilder(name); }
			finally { loading = false; }
			foreach (GameObject r in roots.ToList())
				if (!persistent.Contains(r) && r.activeInHierarchy) Activate(r);
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			AsyncOperation op = pendingOperation;
			pendingScene = null;
			LoadScene(name);
			op.isDone = true;
		}
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal bool stopped, done;
		internal int frame;
	}

	public static class Time
	{
		static float now, frameDeltaTime;
		internal static bool inFixedStep;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; }
		public static float time { get { return now; } }
		internal static void Reset() { now = 0; frameDeltaTime = 1f / 30f; fixedDeltaTime = 0.02f; inFixedStep = false; }
		internal static void Advance() { now += frameDeltaTime; }
		static Time() { Reset(); }
	}

	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0 }

	public static class Application
	{
		/// <summary>The saved data folder: $TRAINSET_DATA, else a folder in the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("TRAINSET_DATA");
				if (string.IsNullOrEmpty(path))
					path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".trainset");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string identifier { get { return "com.ixrinix.trainset"; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; }
		public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>PlayerPrefs kept in a file (prefs.txt) in the saved data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int i = line.IndexOf('=');
							if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
						}
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; return Values.TryGetValue(key, out v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
		}
	}

	public enum KeyCode { Backspace = 8, Return = 13, Escape = 27, C = 99 }

	/// <summary>Keys pressed this frame and typed characters, fed by the host.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly List<Touch> touches = new List<Touch>();
		static int frame = -1;
		static string typed = "";
		internal static void Reset() { down.Clear(); touches.Clear(); typed = ""; }
		public static void PressKey(KeyCode key) { Sync(); down.Add(key); }
		// The host's fingers, as touches of the frame that follows.
		internal static void AddTouch(int fingerId, Vector2 position, TouchPhase phase) { Sync(); touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase }); }
		public static int touchCount { get { Sync(); return touches.Count; } }
		public static Touch GetTouch(int index) { Sync(); return touches[index]; }
		static void Sync() { if (frame != Engine.FrameCount) { down.Clear(); touches.Clear(); typed = ""; frame = Engine.FrameCount; } }
		public static bool GetKeyDown(KeyCode key) { Sync(); return down.Contains(key); }
		public static string inputString { get { Sync(); return typed; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public int fingerId; public Vector2 position; public TouchPhase phase; }

	public enum TouchScreenKeyboardType { NamePhonePad = 6 }

	/// <summary>The on-screen keyboard: the host types text into the open one and closes it with done or cancel.</summary>
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; private set; }
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			Current = new TouchScreenKeyboard { text = text, active = true };
			return Current;
		}
		public void Finish(bool cancel) { done = true; wasCanceled = cancel; active = false; }
	}

	public static class GUIUtility
	{
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
	}
}
