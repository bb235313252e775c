using UnityEngine;

/// <summary>
/// The scene's audio listener, which the play camera carries along.
/// </summary>
public class AudioListenerReference : MonoBehaviour
{
	public AudioListener audioListener;

	static AudioListenerReference instance;

	public static AudioListenerReference Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
		if (audioListener == null)
		{
			audioListener = GetComponent<AudioListener>();
		}
	}
}
