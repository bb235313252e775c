/*
 * Keeps a single audio manager alive and routes all sound through it. The first instance to run
 * Awake becomes the shared Instance, survives scene loads only when AppSettings.UsesAudioManager
 * is set, and creates its AudioSourcePool; any later copy destroys its own GameObject. Start
 * applies the stored volume levels to the mixer. Short effects play as one-shots on the sfx
 * source, while positioned or pitched effects borrow pooled sources, and music fades in or out
 * through snapshot transitions.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {
	// Main Mixer of app
	public AudioMixer masterMixer;

	// Sources to make the transition.
	public AudioSource music;
	public AudioSource sfx;

	// Snapshot needed for smooth PLAY/STOP transition.
	public AudioMixerSnapshot musicSnapshot;
	public AudioMixerSnapshot noMusicSnapshot;

	public int audioPoolSize2D = 5;
	public int audioPoolSize3D = 5;

	private AudioSourcePool _audioSourcePool;
	/// <summary>
	/// Null until the first AudioManager runs Awake, so Instance must not be read earlier.
	/// </summary>
	private static AudioManager _instance;

	public static AudioManager Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake ()
	{
		if (_instance==null) {
			_instance = this;

			if (AppSettings.UsesAudioManager) {
				DontDestroyOnLoad(this);
			}
			else {
				Debug.LogWarning("AudioManager will only live in the Menu scene and then be destroyed. This can be changed in APP_SETTINGS.");
			}

			// Configure and create AudioSourcePool.
			_audioSourcePool = this.gameObject.AddComponent<AudioSourcePool>();
			_audioSourcePool.InitPools(audioPoolSize2D, audioPoolSize3D);
		}
		else {
			Destroy(this.gameObject);
		}
	}

	void Start() {
		// These names must match parameters exposed on masterMixer, and the values are the levels
		// SettingsWindow stored.
		masterMixer.SetFloat("sfxLevel", SettingsWindow.GetStoredSfxLevel());
		masterMixer.SetFloat("musicLevel", SettingsWindow.GetStoredMusicLevel());

	}

	// Automatically makes sure the snapshot getting played is corresponding to 
	// the SFX/Music AudioSouce that it is suppose to.
	private void Play(AudioSource source, AudioMixerSnapshot snapShot, float timeToReach = 0.5f) {
		source.Play ();
		snapShot.TransitionTo(timeToReach);
	}

	public void PlaySFX3D(AudioClip clip, Transform sourceTransform) {
		if (clip != null) {
			// If the pool returns null, the clip is skipped without any warning.
			AudioSource soundSource = _audioSourcePool.GetPooled3DAudioSource(sourceTransform);
			if (soundSource != null) {
				soundSource.clip = clip;
				soundSource.Play();
			}
		}
	}


	public void PlaySFX(AudioClip clip) {
		if (clip != null) {
			// PlayOneShot lets several clips overlap on the one sfx source without changing its
			// clip.
			sfx.PlayOneShot (clip);
		}
	}
	
	public void PlaySFXWithPitch(AudioClip clip, float pitch) {
		if (clip != null) {
			AudioSource soundSource = _audioSourcePool.GetPooled2DAudioSource(pitch);
			if (soundSource != null) {
				soundSource.clip = clip;
				soundSource.Play();
			}
		}
	}

	public void FadeOutMusic(float timeToReach=5.0f) {
		noMusicSnapshot.TransitionTo(timeToReach);
	}

	public void PlayMusic(float timeToReach = 0.5f) {

	    // The guard stops a track that is already playing from restarting, and the snapshot
	    // transition runs either way, so it can reverse a FadeOutMusic.
	    if (music.isPlaying == false) {
	        music.Play();
	    }
		musicSnapshot.TransitionTo(timeToReach);
	}
}
