/*
 * Animates a burst of star icons flying from a world-space target to the joy meter on the GUI
 * canvas. Init moves the requested number of stars onto the general GUI canvas, raises the joy
 * event, starts the coroutine and schedules this object's destruction. The coroutine spawns stars
 * one after another, moves each along tween curves, and plays a rising-pitch sound as each one
 * arrives. Because the stars are reparented away from this object, OnDestroy destroys them
 * explicitly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class JoyEffectController : MonoBehaviour {

	public static float STAR_TRAVEL_DURATION = 1f;
	public static float STAR_SPAWN_DELAY = 0.15f;

	public RectTransform[] stars;
	public TweenCurve starMoveTween;
	public TweenCurve starOffsetTween;
	private Vector3 startScale = Vector3.one * 0.15f;
	private Vector3 endScale = Vector3.one * 0.35f;

	private Vector3[] _startPositions;
	private Vector3[] _starRotations;
	private bool[] _isDone;
	private Vector3 _endPosition;
	private Camera _playCamera;

	// Target stuff
	private Transform _targetTransform;
	private Vector3 _targetPosition;
	private IEnumerator _joyStarRoutine;
	private float _animDuration;
	private int nrStarsToShow;
	private float nrStarsDivisor;

	public void Init(Transform target, JoyEffect.Type joyType, int nrStars) {
		nrStarsToShow = nrStars;
		nrStarsDivisor = 1f / nrStarsToShow;
		_playCamera = CameraManager.GetCameraMatchingCameraType(CameraType.PlayModeCamera);
		if(target == null) {
			_targetPosition = Vector3.zero;
		} else {
			_targetTransform = target;
			_targetPosition = target.position;
		}
		
		_startPositions = new Vector3[nrStars];
		_starRotations = new Vector3[nrStars];
		_isDone = new bool[nrStars];
		
		for(int i = 0; i < nrStars; i++)
		{
			// The prefab must hold at least nrStars stars; any extra stars stay under this object.
			stars[i].SetParent(GeneralGUI.Transform, false);
		}
		
		// For example, 3 stars give (1 + 0.15) * 4 = 4.6 seconds, and the object is destroyed one
		// second after that.
		_animDuration = (STAR_TRAVEL_DURATION + STAR_SPAWN_DELAY) * (nrStarsToShow+1);
		
		GameEventManager.ThrowRecieveJoyEvent(joyType, nrStarsToShow);
		_joyStarRoutine = JoyStarRoutine();
		StartCoroutine(_joyStarRoutine);
		Destroy(gameObject, _animDuration + 1f);
	}

	IEnumerator JoyStarRoutine()
	{
		yield return new WaitForSeconds(0.3f);
		// The meter position is read once after the short wait, so stars fly to where the meter is
		// at that moment.
		_endPosition = GeneralGUI.Canvas.WorldToCanvas(JoyMeter.MeterTransform.position, _playCamera);
		
		float elapsedTime = 0;
		int starIndex = 0;
		Vector3 characterHeightOffset = Vector3.up * 1.1f;

		while(elapsedTime < _animDuration)
		{
			// Star i spawns once elapsedTime passes 0.15 * i, with at most one new star per frame.
			if(starIndex < nrStarsToShow && elapsedTime > (STAR_SPAWN_DELAY * starIndex))
			{
				if(_targetTransform != null)
				{
					// Follows the target while it exists; otherwise uses the position captured in
					// Init.
					_startPositions[starIndex] = GeneralGUI.Canvas.WorldToCanvas(_targetTransform.position + characterHeightOffset, _playCamera);
				} else {
					_startPositions[starIndex] = GeneralGUI.Canvas.WorldToCanvas(_targetPosition + characterHeightOffset, _playCamera);
				}
				
				_starRotations[starIndex] = new Vector3(0, 0, Random.Range(0f, 5f));
				stars[starIndex].anchoredPosition = _startPositions[starIndex];
				stars[starIndex].localScale = startScale;

				starIndex++;
			}
			
			for(int i = 0; i < starIndex; i++)
			{
				if(!_isDone[i])
				{
					// Move stars
					float t = Mathf.Clamp01(elapsedTime - (STAR_SPAWN_DELAY * i)) / STAR_TRAVEL_DURATION;
					stars[i].Rotate (_starRotations[i]);
					stars[i].localScale = Vector2.Lerp(startScale, endScale, starMoveTween.Evaluate(t));
					Vector3 newPos = Vector2.Lerp(_startPositions[i], _endPosition, starMoveTween.Evaluate(t));
					// The sideways swing grows with the index: the offset curve is scaled by 20
					// for star 0 and by 40 for star 1.
					newPos.x += starOffsetTween.Evaluate(t) * (20f + 20f * i);
					stars[i].anchoredPosition = newPos;
					
					if(t > 0.99f)
					{
						_isDone[i] = true;
						stars[i].localScale = Vector3.zero;
						// Pitch rises with the index. For example, with 4 stars, star 3 plays at 1
						// + 3 * 0.15 / 4 ≈ 1.11.
						AudioManager.Instance.PlaySFXWithPitch((AudioClip)Resources.Load("Sound/SFX/GUI/star"), 1f + i * 0.15f * nrStarsDivisor);
					}
				}
			}

			yield return null;
			elapsedTime += Time.deltaTime;
		}
		_joyStarRoutine = null;
	}

	void OnDestroy()
	{
		for(int i = 0; i < stars.Length; i++)
		{
			if(stars[i] != null)
			{
				Destroy(stars[i].gameObject);
			}
		}
	}
}
