/*
 * Keeps fixed-size pools of 2D and 3D AudioSources, created once by InitPools under a child object
 * of this component, and hands out whichever source is not currently playing. A 3D request stores
 * its follow transform at the same index as the source, and Update copies that transform's
 * position onto the source each frame while it plays. Sources are never removed from the pool;
 * stopping one, through ReturnToPool or StopAllSounds, is what makes it available again.
 */
using UnityEngine;

public class AudioSourcePool : MonoBehaviour {

	private int _poolSize2D = 0; // How many AudioSourcers that are pooled
	private int _poolSize3D = 0; // How many AudioSourcers that are pooled
	private GameObject _audioSourcePool; // Manages sound positions

	private Transform _audioSourcePoolTransform;

	private AudioSource[] _audioSources2D; // All AudioSourcers pooled
	private AudioSource[] _audioSources3D; // All AudioSourcers pooled
	
	private Transform[] _followTransforms; // Transforms

	private bool isPoolsInitialized = false;

	/// <summary>
	/// Runs only once; a second call logs a warning and leaves the existing pools unchanged. Each
	/// source is a fresh instance of the Pooled2DAudioSource or Pooled3DAudioSource prefab loaded
	/// from Resources.
	/// </summary>
	public void InitPools(int audioPoolSize2D = 5, int audioPoolSize3D = 5) {
		if (!isPoolsInitialized) {
			_poolSize2D = audioPoolSize2D;
			_poolSize3D = audioPoolSize3D;
		
			_audioSourcePool = new GameObject("Pooled3DAudioSources");
			_audioSourcePool.transform.parent = this.transform;
			_audioSourcePoolTransform = _audioSourcePool.transform;
		
			_audioSources2D = new AudioSource[_poolSize2D];
			_audioSources3D = new AudioSource[_poolSize3D];

			_followTransforms = new Transform[_poolSize3D];
		
			// Init 3d pool
			AudioSource pooledSource;
			for (int i = 0; i < _poolSize3D; i++) {

				pooledSource = Instantiate (Resources.Load<AudioSource>("Pooled3DAudioSource"));
				pooledSource.transform.parent = _audioSourcePoolTransform;
				_audioSources3D[i] = pooledSource;
			}

			// Init 2d pool
			for (int i = 0; i < _poolSize2D; i++) {
				
				pooledSource = Instantiate (Resources.Load<AudioSource>("Pooled2DAudioSource"));
				pooledSource.transform.parent = _audioSourcePoolTransform;
				_audioSources2D[i] = pooledSource;
			}

			isPoolsInitialized = true;
		}
		else {
			Debug.LogWarning("AudioSourcePool has already been initialized!");
			return;
		}
	}

	/// <summary>
	/// Returns the first idle source with its pitch set, or null when every 2D source is playing or
	/// the pool was never initialized, since the pool size is still 0 then.
	/// </summary>
	public AudioSource GetPooled2DAudioSource(float pitch = 1.0f) {
		AudioSource resultAS = null;
		for (int i = 0; i < _poolSize2D; i++) 
		{
			if (!_audioSources2D[i].isPlaying)
			{
				resultAS = _audioSources2D[i];
				resultAS.pitch = pitch;
				break;
			}
		}

		return resultAS;
	}

	/// <summary>
	/// Pass null to play at the source's current position without following; the stored follow
	/// transform is replaced each time that index is handed out again.
	/// </summary>
	public AudioSource GetPooled3DAudioSource(Transform followTransform) {
		AudioSource resultAS = null;
		for (int i = 0; i < _poolSize3D; i++) 
		{
			if (!_audioSources3D[i].isPlaying)
			{
				_followTransforms[i] = followTransform;
				if (followTransform!=null) {
					_audioSources3D[i].transform.position = followTransform.position;
				}
				resultAS = _audioSources3D[i];
				break;
			}
		}

		return resultAS;
	}

	void Update() {
		if (isPoolsInitialized) {
			for (int i=0; i<_audioSources3D.Length; i++) {
				if (_audioSources3D[i].isPlaying 
					&& _audioSources3D[i].transform!=null 
					&& _followTransforms!=null
					&& _followTransforms[i]!=null) {

					_audioSources3D[i].transform.position = _followTransforms[i].position;
				}
			}
		}
	}


	/* Stop All Sounds in Pool */
	public void StopAllSounds () {
		foreach (AudioSource audioSource in _audioSources3D) {
			audioSource.Stop();
		}
		
		foreach (AudioSource audioSource in _audioSources2D) {
			audioSource.Stop();
		}
	}
	
	/* Return Source to Pool */
	public void ReturnToPool (AudioSource audioSource) {
		if (audioSource!=null && audioSource.isPlaying) {
			audioSource.Stop();
			audioSource.transform.position = Vector3.zero;
		}
	}
}
