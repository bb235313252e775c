/*
 * Lazily creates one generated GameObject whose AudioSource outputs to the first mixer group
 * matching Master/SFXSetting/SFX, and plays one-shot clips through it.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SimpleAudioManager : MonoBehaviour {

	private static SimpleAudioManager _instance; // Singelton Instance
	private AudioSource _audioSource; // Main AudioSource to red sounds from

	/// <value>The instance.</value>
	public static SimpleAudioManager Instance {
		get {
			if (_instance==null) {
				GameObject go = new GameObject("SimpleAudioManager (Gen)");
				_instance = go.AddComponent<SimpleAudioManager>();
				_instance._audioSource = _instance.gameObject.AddComponent<AudioSource>();
				AudioMixer masterMixer = Resources.Load<AudioMixer>("BC2_MasterMixer");
				_instance._audioSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Master/SFXSetting/SFX")[0];
			}

			return _instance;
		}
	}
	
	/// <returns>Length of the AudioClip or 0.</returns>
	public float Play(AudioClip clip, float volume = 1.0f) {
		float clipLength = 0f;
		if (clip != null) {
			clipLength = clip.length;
			_instance._audioSource.PlayOneShot (clip, volume);
		}
		return clipLength;
	}
	
	/// <summary>
	/// Lets the next Instance access build a new object.
	/// </summary>
	void OnDestroy() {
		_instance = null;
	}
}
