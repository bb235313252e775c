using UnityEngine;

/// <summary>
/// The sounds of parts that have none of their own.
/// </summary>
public class DefaultAudio : MonoBehaviour
{
	public AudioClip createPartAudio;
	public AudioClip destroyPartAudio;
	public AudioClip pickupPartAudio;
	public AudioClip dropPartAudio;
	public AudioClip trainGarageDropAudio;

	static DefaultAudio instance;

	public static DefaultAudio Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}
}
