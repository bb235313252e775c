/*
 * Shows the player's joy level and progress on a slider and animates rewards announced through
 * GameEventManager. Init subscribes to those rewards, which are queued, and starts a coroutine
 * that checks the queue every frame. When rewards arrive, it shows the HUD, waits for the stars to
 * arrive, fills the meter step by step, and on a level-up updates the level text, empties the bar
 * and grants a gift. The HUD's visibility otherwise follows game-state switches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class JoyMeter : MonoBehaviour
{
    public static JoyMeter instance;

	/// <summary>
	/// Static, so other code can reach the meter's RectTransform without the instance; it stays
	/// null until Init runs.
	/// </summary>
	private static RectTransform _meterTransform = null;
	public HUD joyMeterHUD;

	public Slider meter;
	public TweenCurve joyTween;
	public ParticleSystem joyParticles;
	public ParticleSystem levelParticles;
	public ParticleSystem starHitParticles;
	[Range(0.1f, 5f)]
	public float joyTweenDuration;

	public Text levelText;
	public Text levelTextHighlight;

	/// <summary>
	/// Meter value after the last processed reward, used as the baseline for the next reward's
	/// change.
	/// </summary>
	private float _currentProgress;
	private float _targetProgress;

	private IEnumerator _joyMeterRoutine;
	
	public static RectTransform MeterTransform
	{
		get{ return _meterTransform; }
	}
	
	/// <summary>
	/// Queue of rewards waiting to be shown, so rewards that arrive mid-animation are played in
	/// order; created in Init.
	/// </summary>
	private Queue<JoyReward> rewardQueue;
	private bool _initialized;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		GameEventManager.onSwitchedGameStateEvent += HandleSwitchedGameStateEvent;
		joyMeterHUD.SetVisable(GameController.InPlayMode);
	}

	public void Init()
	{
		// Guard so repeated calls neither subscribe twice nor start a second coroutine.
		if(!_initialized)
		{
			rewardQueue = new Queue<JoyReward>();
			GameEventManager.onWasRewardedJoy += OnWasRewardedJoy;
			
			PrepareMeter();
			_initialized = true;
			_joyMeterRoutine = JoyMeterRoutine();
			_meterTransform = meter.GetComponent<RectTransform>();
			StartCoroutine(_joyMeterRoutine);
		}
	}
	
	void OnEnable()
	{
		// Unity stops coroutines when the object is disabled, so the routine is restarted here,
		// but only after Init has created the queue it reads.
		if(_initialized)
		{
			_joyMeterRoutine = JoyMeterRoutine();
			StartCoroutine(_joyMeterRoutine);
		}
	}
	
	void OnDisable()
	{
		if(_joyMeterRoutine != null)
			StopCoroutine(_joyMeterRoutine);
		_joyMeterRoutine = null;
	}
	
	public void HandleSwitchedGameStateEvent(GameState oldState, GameState newState)
	{
		if(newState == GameState.PlayMode)
		{
			joyMeterHUD.SetVisable(true);
		} else {
			joyMeterHUD.SetVisable(false);
		}
	}
	
	private void PrepareMeter()
	{
		_currentProgress = JoyManager.Instance.CurrentLevelProgress();
		meter.minValue = 0;
		meter.maxValue = 1;
		meter.value = _currentProgress;
		
		levelText.text = "" + JoyManager.Instance.CurrentLevel;
		levelTextHighlight.text = levelText.text;
	}
	
	private void OnWasRewardedJoy(JoyReward joyReward)
	{
		rewardQueue.Enqueue (joyReward);

		if(joyReward.isLevelUp)
		{
			// Disabled until GiveLevelUpReward turns it back on once the level-up plays.
			GeneralGUI.GameModeToggle.interactable = false;
		}
	}
	
	IEnumerator JoyMeterRoutine()
	{
		while(true)
		{
			if(rewardQueue.Count == 0)
			{
				yield return null;
			} else {

				bool isJoyBarVisible = joyMeterHUD.IsVisible();
				if(!isJoyBarVisible) {
					joyMeterHUD.SetVisable(true);
				}
				
				// Lets the star animation reach the meter before the bar starts moving.
				yield return new WaitForSeconds(0.3f + JoyEffectController.STAR_TRAVEL_DURATION);

				while(rewardQueue.Count > 0)
				{
					JoyReward currentReward = rewardQueue.Dequeue();
					Debug.Log("nrStars: " + currentReward.nrStars);
					
					// Example: baseline 0.2, joyProgress 0.8 and 3 stars give three steps of 0.2,
					// ending at 0.8. With 0 stars the loop never runs and the bar stays put.
					float change = currentReward.joyProgress - _currentProgress;
					joyParticles.Play();
					float rewardSplitDivisor = 1f / currentReward.nrStars;
					for(int i = 0; i < currentReward.nrStars; i++)
					{
						meter.value += change * rewardSplitDivisor;
						starHitParticles.Emit(10);
						yield return new WaitForSeconds(JoyEffectController.STAR_SPAWN_DELAY);
					}
					joyParticles.Stop();
					
					if(currentReward.isLevelUp)
					{
						AudioManager.Instance.PlaySFX((AudioClip)Resources.Load("Sound/SFX/GUI/levelUp"));
						levelParticles.Play();
						levelText.text = "" + currentReward.toLevel;
						levelTextHighlight.text = levelText.text;
						yield return new WaitForSeconds(0.4f);
						// Empties the bar so the baseline set below starts the new level at 0.
						meter.value = 0;
						GiveLevelUpReward(currentReward.toLevel);
					} else {
						yield return new WaitForSeconds(JoyEffectController.STAR_SPAWN_DELAY);
					}
					// New baseline for the next reward.
					_currentProgress = meter.value;
				}

				yield return new WaitForSeconds(0.4f);
				joyParticles.Clear();
			}
		}
	}

	private void GiveLevelUpReward(int newLevel)
	{
		CameraManager.ResetPlayCameraView();

		GeneralGUI.GameModeToggle.interactable = true;
		// During the tutorial a diploma is given instead of a fetched reward.
		if(Tutorial.TutorialInProgress)
		{
			// Give diploma
			Sprite giftSprite = Resources.Load<Sprite>("GUI/PartGiftIcons/Diploma");
			Gift.GiveGift(giftSprite, 0, null, true);
		} else {
			PartData partData;
			int amountGranted;
			bool isNew;
			JoyManager.Instance.FetchLevelUpReward(out partData, out amountGranted, out isNew);
			
			// With no part fetched no gift is given, though the toggle was already re-enabled.
			if(partData != null)
			{
				// make sure it is a nonGift, Gift sprite!
				Sprite giftSprite = null;
				// The icon folder depends on category and newness, e.g. a new character loads from
				// CharacterGiftIcons by prefab name.
				if(partData.partCategory == "Characters")
				{
					if(isNew)
					{
						giftSprite = Resources.Load<Sprite>("GUI/CharacterGiftIcons/" + partData.partPrefabName);
					} else {
						giftSprite = Resources.Load<Sprite>("GUI/CharacterIcons/" + partData.partPrefabName);
					}
				}
				else 
				{
					if(isNew)
					{
						giftSprite = Resources.Load<Sprite>("GUI/PartGiftIcons/" + partData.partPrefabName);
					} else {
						giftSprite = Resources.Load<Sprite>("GUI/PartIcons/" + partData.partPrefabName);
					}
				}
				Gift.GiveGift(giftSprite, amountGranted, partData, isNew);
				IxrinixAnalytics.RecievedGiftFromJoy(newLevel, partData.partPrefabName, amountGranted);
			}
		}
	}
	
	/// <summary>
	/// Removes both event handlers and clears the static instance so nothing refers to this
	/// destroyed object.
	/// </summary>
	void OnDestroy()
	{
		_joyMeterRoutine = null;
		GameEventManager.onWasRewardedJoy -= OnWasRewardedJoy;
		GameEventManager.onSwitchedGameStateEvent -= HandleSwitchedGameStateEvent;
		instance = null;
	}
}
