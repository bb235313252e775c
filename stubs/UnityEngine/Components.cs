// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio, UnityEngine.Analytics): Animator, audio,
// particles, renderers and canvases keep their parameters and state; nothing is drawn or heard. An Animator
// calls the animation events of its clips as set on it (clipEvents), in place of a controller asset.
// Analytics prints the events it is sent. Not Unity's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
		public float speed { get; set; }
		public bool isInitialized { get { return go != null && go.activeInHierarchy; } }
		public string CurrentState { get; private set; }
		/// <summary>Called when a parameter is set: the host hangs a controller's animation events on it.</summary>
		public event Action<string, object> ParameterChanged;
		/// <summary>The animation events of the controller's clips: a clip started by a parameter or state calls a function of its object's scripts.</summary>
		[Serializable] public class ClipEvent { public string start; public float time; public string function; public string parameter; }
		public ClipEvent[] clipEvents = new ClipEvent[0];
		public Animator() { speed = 1; }
		void Set(string name, object value) { parameters[name] = value; if (ParameterChanged != null) ParameterChanged(name, value); StartClip(name); }
		void StartClip(string name)
		{
			foreach (ClipEvent e in clipEvents.Where(e => e.start == name))
				Engine.After(e.time, () => { if (!IsNull(this) && go.activeInHierarchy) go.SendMessage(e.function, string.IsNullOrEmpty(e.parameter) ? null : e.parameter); });
		}

		/// <summary>
		/// The id is the string's GetHashCode, with the name recorded for lookup. Ids therefore
		/// differ from Unity's, and on runtimes with randomized string hashing they also change
		/// between runs.
		/// </summary>
		public static int StringToHash(string name) { int h = name.GetHashCode(); hashes[h] = name; return h; }
		static string Name(int id) { string n; return hashes.TryGetValue(id, out n) ? n : id.ToString(); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public void SetBool(int id, bool value) { SetBool(Name(id), value); }
		public void SetFloat(int id, float value) { Set(Name(id), value); }
		public void SetTrigger(string name) { Set(name, "trigger"); }
		public void SetTrigger(int id) { SetTrigger(Name(id)); }
		public void Play(string stateName) { CurrentState = stateName; StartClip(stateName); }
		public string Parameters { get { return string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)); } }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		float playingUntil = -1;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; }
		public bool playOnAwake { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public AudioClip LastPlayed { get; private set; }
		public AudioSource() { pitch = 1; }

		public bool isPlaying { get { return loop && playingUntil >= 0 || Time.time < playingUntil; } }
		public void Play() { LastPlayed = clip; playingUntil = clip == null ? -1 : Time.time + clip.length; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			LastPlayed = clip;
			if (clip != null) playingUntil = Math.Max(playingUntil, Time.time + clip.length);
		}
		public void Stop() { playingUntil = -1; }
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}
		internal bool emissionEnabled = true;
		public bool isPlaying { get; private set; }
		public int Emitted { get; private set; }
		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { Emitted = 0; }
		public void Emit(int count) { Emitted += count; }
	}

	public class Renderer : Component
	{
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		Material mat;
		public bool enabled { get; set; }
		public Renderer() { enabled = true; }
		/// <summary>
		/// On first read this stub makes a new Material named after the object, whereas Unity
		/// returns a copy of the renderer's shared material.
		/// </summary>
		public Material material { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; } }
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.colors.Clear();
			foreach (KeyValuePair<int, Color> kv in block.colors) dest.colors[kv.Key] = kv.Value;
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block = new MaterialPropertyBlock();
			foreach (KeyValuePair<int, Color> kv in properties.colors) block.colors[kv.Key] = kv.Value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Canvas : Behaviour { }

	public class CanvasRenderer : Component
	{
		public float Alpha { get; private set; }
		public CanvasRenderer() { Alpha = 1; }
		public void SetAlpha(float alpha) { Alpha = alpha; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixer mixer;
		/// <summary>
		/// This stub switches the mixer's snapshot at once and ignores timeToReach, whereas Unity
		/// blends over that time.
		/// </summary>
		public void TransitionTo(float timeToReach) { if (mixer != null) mixer.CurrentSnapshot = name; }
	}

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
		readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();
		public string CurrentSnapshot { get; internal set; }

		/// <summary>
		/// This stub accepts any name and returns true, whereas Unity returns false for a parameter
		/// the mixer does not expose.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot s;
			// This stub creates a snapshot for any unknown name, whereas Unity returns null.
			if (!snapshots.TryGetValue(name, out s)) snapshots[name] = s = new AudioMixerSnapshot { name = name, mixer = this };
			return s;
		}
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			AudioMixerGroup g;
			if (!groups.TryGetValue(subPath, out g)) groups[subPath] = g = new AudioMixerGroup { name = subPath };
			return new[] { g };
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log("[Analytics] " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value))));
			return AnalyticsResult.Ok;
		}
	}
}
