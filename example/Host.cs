// The host's side of the Unity stand-in: starts the game in its first scene, builds scenes when the game asks
// for them (Scenes), and turns typed commands into frames, pointer events, keys and keyboard text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using Pointer = UnityEngine.EventSystems.Pointer;

public static class Host
{
	/// <summary>Starts the player in the scene APP_SETTINGS names and runs its first frame.</summary>
	public static void Start()
	{
		Engine.Reset();
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(AppSettings.AfterLogoScene);
		Engine.Step();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// A screen point ("x y") or the screen position of an object given by its path.
	static Vector2 Point(string[] words, ref int i, out GameObject target)
	{
		target = null;
		float x;
		if (i + 1 < words.Length && float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
		{
			Vector2 p = new Vector2(x, F(words[i + 1]));
			i += 2;
			return p;
		}
		// A path may hold spaces ("GameModeToggle (1)"): the shortest run of words that names an object.
		for (int end = i + 1; end <= words.Length && target == null; end++)
		{
			target = Engine.FindPath(string.Join(" ", words, i, end - i));
			if (target != null) i = end;
		}
		if (target == null) throw new ArgumentException("no object " + words[i]);
		// An object of a screen-space canvas (unscaled) stands at its screen point; other UI is pressed in the screen's middle.
		Camera cam = Camera.main;
		if (target.transform is RectTransform)
			return target.transform.lossyScale.x == 1 ? (Vector2)target.transform.position : new Vector2(Screen.width / 2f, Screen.height / 2f);
		return cam == null ? new Vector2(Screen.width / 2f, Screen.height / 2f) : (Vector2)cam.WorldToScreenPoint(target.transform.position);
	}

	/// <summary>Runs one command; false on quit.</summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		try
		{
			int i = 1;
			GameObject target;
			switch (words[0])
			{
				case "quit":
					return false;
				case "tap":
					Vector2 p = Point(words, ref i, out target);
					Pointer.Down(p, target);
					Engine.Step();
					Pointer.Up();
					Engine.Step();
					break;
				case "drag":
					Vector2 from = Point(words, ref i, out target);
					int toIndex = i;
					GameObject toObject;
					Point(words, ref i, out toObject);
					int steps = i < words.Length ? int.Parse(words[i]) : 10;
					Pointer.Down(from, target);
					Engine.Step();
					for (int s = 1; s <= steps; s++)
					{
						// Towards an object: where it shows now, as the camera or the object may move.
						int at = toIndex;
						Pointer.Move(Vector2.Lerp(from, Point(words, ref at, out toObject), (float)s / steps));
						Engine.Step();
					}
					Pointer.Up();
					Engine.Step();
					break;
				case "pinch":
					// Two fingers on a line through a screen point, their distance going from one value to another.
					Vector2 centre = new Vector2(F(words[1]), F(words[2]));
					float fromDistance = F(words[3]), toDistance = F(words[4]);
					int pinchSteps = words.Length > 5 ? int.Parse(words[5]) : 10;
					for (int f = 0; f < 2; f++) Pointer.Down(centre + new Vector2((f * 2 - 1) * fromDistance / 2, 0), null, f);
					Engine.Step();
					for (int s = 1; s <= pinchSteps; s++)
					{
						float d = Mathf.Lerp(fromDistance, toDistance, (float)s / pinchSteps);
						for (int f = 0; f < 2; f++) Pointer.Move(centre + new Vector2((f * 2 - 1) * d / 2, 0), f);
						Engine.Step();
					}
					for (int f = 0; f < 2; f++) Pointer.Up(f);
					Engine.Step();
					break;
				case "type":
					Keyboard().text = line.Trim().Substring(4).Trim();
					Engine.Step();
					break;
				case "done":
				case "cancel":
					Keyboard().Finish(words[0] == "cancel");
					Engine.Step();
					Engine.Step();
					break;
				case "js":
					// The page open in the in-app browser sends the game a message.
					UnityEngine.Object.FindObjectOfType<InAppBrowserBridge>().onJSCallback.Invoke(line.Trim().Substring(2).Trim());
					Engine.Step();
					break;
				case "pause":
					Engine.PauseAndResume();
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					Engine.Step();
					break;
				case "wait":
					Engine.Run(F(words[1]));
					break;
				case "show":
					Console.Write(words.Length > 1 ? Describe(Engine.FindPath(line.Trim().Substring(4).Trim())) : SceneTree());
					break;
				default:
					Console.WriteLine("commands: tap, drag, pinch, js, type, done, cancel, key, pause, wait, show, quit");
					break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
		}
		return true;
	}

	static TouchScreenKeyboard Keyboard()
	{
		TouchScreenKeyboard k = TouchScreenKeyboard.Current;
		if (k == null || !k.active) throw new InvalidOperationException("the on-screen keyboard is not open");
		return k;
	}

	/// <summary>Every object of the scene: its path, whether it is active, and its position.</summary>
	public static string SceneTree()
	{
		StringBuilder sb = new StringBuilder("[" + Engine.ActiveScene + "]\n");
		foreach (GameObject root in Engine.Roots) Tree(root, 0, sb);
		return sb.ToString();
	}

	static void Tree(GameObject go, int depth, StringBuilder sb)
	{
		sb.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeSelf ? "" : " (inactive)")
			.Append(" ").Append(go.transform.position).Append(" [")
			.Append(string.Join(", ", go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name))).Append("]\n");
		foreach (Transform child in go.transform) Tree(child.gameObject, depth + 1, sb);
	}

	/// <summary>One object: path, state, position and rotation, and each component's public fields and properties.</summary>
	public static string Describe(GameObject go)
	{
		if (go == null) return "no such object\n";
		StringBuilder sb = new StringBuilder();
		sb.Append(Engine.PathOf(go)).Append(go.activeInHierarchy ? " (active)" : " (inactive)")
			.Append(" position ").Append(go.transform.position).Append(" rotation ").Append(go.transform.eulerAngles).Append("\n");
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Transform) continue;
			sb.Append("  ").Append(c.GetType().Name).Append("\n");
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				sb.Append("    ").Append(f.Name).Append(" = ").Append(Show(f.GetValue(c))).Append("\n");
			foreach (PropertyInfo pr in c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (pr.GetIndexParameters().Length > 0 || !pr.CanRead || pr.DeclaringType.IsAssignableFrom(typeof(MonoBehaviour))
					|| typeof(Component).IsAssignableFrom(pr.PropertyType)) continue;
				object v;
				try { v = pr.GetValue(c); } catch { continue; }
				sb.Append("    ").Append(pr.Name).Append(" = ").Append(Show(v)).Append("\n");
			}
		}
		return sb.ToString();
	}

	static string Show(object v)
	{
		if (v == null || v is UnityEngine.Object && (UnityEngine.Object)v == null) return "null";
		if (v is string) return "\"" + v + "\"";
		if (v is System.Collections.ICollection && !(v is string))
			return "[" + string.Join(", ", ((System.Collections.IEnumerable)v).Cast<object>().Take(10).Select(Show)) + "]";
		if (v is UnityEngine.Object) return ((UnityEngine.Object)v).name;
		return v.ToString();
	}
}
