/*
 * Tracks the player's joy and level, loading both from the active profile in Start and writing
 * them back after every reward. Each onReceiveJoy event adds a random amount of joy, levels the
 * player up when the requirement is reached, and raises a JoyReward event carrying the new
 * progress. Level-up parts are handed out by FetchLevelUpReward from three sources in priority
 * order: the test override queue, then the locked-parts queue built at Start, then random parts
 * with amounts drawn through per-category pools. Awake must set the instance before other scripts
 * use it, and OnDestroy drops the event subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JoyManager : MonoBehaviour
{
	private int _currentLevel = 1;
	private int _currentJoy = 1;
	private int _requiredJoy;
	/// <summary>
	/// Reciprocal of _requiredJoy, so progress is joy times this value; it must be recomputed
	/// whenever _requiredJoy changes.
	/// </summary>
	private float _joyToProgressDivisor;

	private static JoyManager _instance;
	public static JoyManager Instance { get { return _instance; } }
	public int CurrentLevel { get { return _currentLevel; } }
	
	private bool overrideNormalLevelUpProcess;
	private Queue<PartData> overrideRewardQueue;
	private Queue<PartData> lockedParts;
	private List< List<PartData>> partsWithAmountsInCategories;
	private RandomPool categoryPool;
	private List<RandomPool> itemPools;

	private int tut_nrofRewards;
	
	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		LoadPlayerProgress();
		JoyMeter.instance.Init();
		
		CreateLockedPartsRewardQueue();
		CreateItemsWithAmountsRewardList();

		// The level-up reward test (a debug asset) can give the listed parts first.
		overrideNormalLevelUpProcess = LevelUpRewardTest.Instance.overrideRewardSystem;
		overrideRewardQueue = LevelUpRewardTest.Instance.GetQueueOfPartsToTest();

		GameEventManager.onReceiveJoy += OnReceivedJoy;
	}

	private void LoadPlayerProgress()
	{
		UserProfile profile = UserProfileManager.ActiveProfile;
		if (profile != null)
		{
			Debug.Log("active profile");
			_currentJoy = UserProfileManager.ActiveProfile.profileJoy;
			bool isFirstLevel = UserProfileManager.ActiveProfile.profileLevel == 0;
			// A stored level of 0 is treated as level 1.
			_currentLevel = isFirstLevel ? 1 : UserProfileManager.ActiveProfile.profileLevel;
		}
		else
		{
			Debug.Log("inactive profile");
			_currentJoy = 0;
			_currentLevel = 1;
		}

		_requiredJoy = GetRequiredJoyToLevel();
		// For example, a requirement of 20 gives 0.05, so 10 joy reports 0.5 progress.
		_joyToProgressDivisor = 1f / _requiredJoy;
	}

	private void SavePlayerProgress()
	{
		if (UserProfileManager.ActiveProfile != null)
		{
			UserProfileManager.ActiveProfile.profileJoy = _currentJoy;
			UserProfileManager.ActiveProfile.profileLevel = _currentLevel;
		}
	}

	/// <summary>
	///  Joy = 3 + rand(1..3) + (special ? 2 : 1); always 1 during the tutorial
	/// </summary>
	private int GetJoyReward(JoyEffect.Type joyType, int nrStars)
	{
		// Random.Range with ints excludes the upper bound, so a normal reward is 5 to 7 joy and a
		// special one is 6 to 8.
		if (Tutorial.TutorialInProgress)
			return 1;
		else
			return 3 + Random.Range(1, 4) + (joyType == JoyEffect.Type.special ? 2 : 1);
	}

	public void OnReceivedJoy(JoyEffect.Type joyType, int nrStars)
	{
		tut_nrofRewards++;

		// -- Grant reward --
		int oldJoy = _currentJoy;

		int rewardedJoy = GetJoyReward(joyType, nrStars);
		Debug.Log("rewardedJoy: " + rewardedJoy);
		
		_currentJoy += rewardedJoy;
		IxrinixAnalytics.RecievedJoy(rewardedJoy, oldJoy, _currentJoy);

		// -- Check for levelup --
        float progress;
        bool isLevelUp;
		// Surplus joy is discarded: with 18 of 20 joy and a reward of 6, the level rises, joy
		// resets to 0, and the extra 4 are lost.
		if (_currentJoy >= _requiredJoy)
		{
			// This reward is a level up reward
			progress = 1.0f;
			_currentLevel++;
			
			_currentJoy = 0;
			// Joy is reset before this call because the tutorial requirement is based on current
			// joy, so it becomes 13 here.
			_requiredJoy = GetRequiredJoyToLevel();
			_joyToProgressDivisor = 1.0f / _requiredJoy;

			isLevelUp = true;
		}
		else
		{
			progress = CurrentLevelProgress();
			
			isLevelUp = false;
		}

        // The event carries the level after any increment and a progress of 1 on a level-up.
        GameEventManager.ThrowWasRewardedJoyEvent(new JoyReward(progress, isLevelUp, _currentLevel, nrStars));
		
		SavePlayerProgress();
	}
	
	/// <summary>
	/// How much joy is needed for the next level
	/// 
	/// 20, 30, 40, 50, 55, 60, 65,
	///    70, 71, 72, ... up to 100
	/// </summary>
	public int GetRequiredJoyToLevel()
	{
		// During the tutorial the target is 13 more than whatever joy is held at the moment of the
		// call.
		if (Tutorial.TutorialInProgress)
			return _currentJoy + 13;

		return MaximumJoyForLevel(_currentLevel);
	}
	private int MaximumJoyForLevel(int level)
	{
		int maxJoy = 0;

		// Level 3 needs 40, level 6 needs 60, and level 10 needs 72; the cap of 100 is reached at
		// level 38, and levels outside 1 to 40 also need 100.
		if (level >= 1 && level <= 4)
			maxJoy = 10 + level * 10;
		else if (level >= 5 && level <= 7)
			maxJoy = 30 + level * 5;
		else if (level >= 8 && level <= 40)
			maxJoy = Mathf.Min(70 + (level - 8), 100);
		else
			maxJoy = 100;
		
		return maxJoy;
	}

	public float CurrentLevelProgress()
	{
		return _currentJoy * _joyToProgressDivisor;
	}

	/// <summary>
	/// Returns null and 0 if the part lists have no categories or the chosen category has no parts.
	/// </summary>
	public void FetchLevelUpReward(out PartData partData, out int amount, out bool isNewPart)
	{
		partData = null;
		amount = 0;
		isNewPart = false;

		if (overrideNormalLevelUpProcess)
		{
			partData = overrideRewardQueue.Dequeue();
			amount = 1;
			isNewPart = !partData.isAvailableFromStart;
			// Override mode ends once the test queue is emptied.
			overrideNormalLevelUpProcess = overrideRewardQueue.Count > 0;
		}
		else if (lockedParts.Count > 0)
		{
			partData = lockedParts.Dequeue();
			amount = 1;
			isNewPart = true;
		}
		else
		{
			// An exhausted pool is recreated with the category count so the random picks can start
			// a new cycle.
			if(categoryPool.IsEmpty()) categoryPool = new RandomPool(partsWithAmountsInCategories.Count);
			
			if (!categoryPool.IsEmpty())
			{
				int catRandom = categoryPool.GetRandomNumber();
				
				if(itemPools[catRandom].IsEmpty()) itemPools[catRandom] = new RandomPool(partsWithAmountsInCategories[catRandom].Count);
				
				// Get part in this category
				if(!itemPools[catRandom].IsEmpty())
				{
					int itemRandom = itemPools[catRandom].GetRandomNumber();
					partData = partsWithAmountsInCategories[catRandom][itemRandom];
					// The amount is 1 to 5 because the upper bound is exclusive.
					amount = Random.Range(1, 6);
					isNewPart = false;
				}
			}
		}
	}

	/// <summary>
	/// Runs in rounds, and each round draws indices from a fresh pool until it is empty, moving one
	/// part from each non-empty category it draws. The loop stops after a round that moves nothing.
	/// The queues from the database are emptied in the process.
	/// </summary>
	private void CreateLockedPartsRewardQueue()
	{
		List<Queue<PartData>> allLockedParts = PartDatabase.Instance.GetAllLockedPartsForUser();
		
		lockedParts = new Queue<PartData>();

		// Randomly pick a list with locked parts and pop one item off of it. 
		// Repeat until no locked parts remain.
		RandomPool categoryPool = new RandomPool(allLockedParts.Count);
		bool allListsDone = false;
		while (!allListsDone)
		{
			allListsDone = true;
			
			while(!categoryPool.IsEmpty())
			{
				int pickedCategoryIndex = categoryPool.GetRandomNumber();

				if (allLockedParts[pickedCategoryIndex].Count > 0)
				{
					lockedParts.Enqueue(allLockedParts[pickedCategoryIndex].Dequeue());
					allListsDone = false;
				}
			}
			
			categoryPool = new RandomPool(allLockedParts.Count);
		}
	}

	private void CreateItemsWithAmountsRewardList()
	{
		partsWithAmountsInCategories = PartDatabase.Instance.GetAllPartsWithAmounts();
		
		// Init pools
		categoryPool = new RandomPool(partsWithAmountsInCategories.Count);
		itemPools = new List<RandomPool>();
		for(int i = 0; i < partsWithAmountsInCategories.Count; ++i)
		{
			// itemPools shares its indices with partsWithAmountsInCategories, one pool per
			// category.
			itemPools.Add(new RandomPool(partsWithAmountsInCategories[i].Count));
		}
	}

	void OnDestroy()
	{
		// Unsubscribes so the static event no longer calls into a destroyed object.
		GameEventManager.onReceiveJoy -= OnReceivedJoy;
	}
}

/// <summary>
/// Payload of the wasRewardedJoy event.
/// </summary>
public struct JoyReward
{
	public float joyProgress;
	public bool isLevelUp;
	public int toLevel;
	public int nrStars;

	public JoyReward(float progress, bool levelUp, int newLevel, int nrStarsToShow)
	{
		this.joyProgress = progress;
		this.nrStars = nrStarsToShow;
		
		this.isLevelUp = levelUp;
		this.toLevel = newLevel;
	}
}
