/*
 * In play mode, turns steam emission off while a roof-layer collider lies within 1 unit above the
 * detection point, and back on otherwise.
 */
using UnityEngine;

public class SteamRoofParticles : MonoBehaviour {

	public Transform detectionTransform;
	public ParticleSystem steamParticles;
	
	private ParticleSystem.EmissionModule _steamEmission;



	private void Start() {
		_steamEmission = steamParticles.emission;
	}

	private void OnEnable() {
		// Playback is started only if the object is enabled during play mode.
		if(GameController.CurrentGameState == GameState.PlayMode && !steamParticles.isPlaying) {
			steamParticles.Play();
		}
	}
	
	private void Update () {
		if(GameController.CurrentGameState == GameState.PlayMode) {
			if(Physics.Raycast(detectionTransform.position, Vector3.up, 1.0f, Layers.roofMask)) {
				if(_steamEmission.enabled) {
					_steamEmission.enabled = false;
				}
			} else {
				if(!_steamEmission.enabled) {
					_steamEmission.enabled = true;
				}
			}
		}
	}
}
