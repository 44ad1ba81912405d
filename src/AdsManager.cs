/*
 * Runs the timed rewards granted after rewarded ads, and tells observers when a reward starts or
 * stops running and when a cooldown begins or ends. Awake seeds the reward tables, initializes
 * Unity Ads with the platform's game id, and starts a coroutine that restores saved remaining time
 * from DBManager. ShowAd records the category index and calls finishAds straight away. finishAds
 * adds reward time and sets a cooldown deadline, or for the reconnect category doubles the score
 * through ReconnectManager. Update counts remaining time down each frame, clears expired
 * cooldowns, and keeps the highest scaled score-per-second seen as the bonus score.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System;
using System.Collections.Generic;

public class AdsManager : MonoBehaviour {
	public string placementId = "rewardedVideo";

	[SerializeField]
	private bool TEST;


	/// <summary>
	/// Both arrays are indexed by the category index passed to ShowAd. Durations are read only for
	/// indices 0 and 1, and cooldowns for indices 0 to 2, since the reconnect category returns
	/// before either is read.
	/// </summary>
	[SerializeField]
	private float[] rewardDurationSec;
	[SerializeField]
	private float[] rewardCooldownSec;

	/// <summary>
	/// Multiplies the all-stage score per second in Update to form the candidate bonus score.
	/// </summary>
	[SerializeField]
	private float rewardScoreMagnification;

	/// <summary>
	/// Holds the largest scaled score per second seen since the last resetRewardScore. finishAds
	/// pays it out for the SCORE_PLUS category.
	/// </summary>
	[SerializeField]
	private float rewardScore;

	[SerializeField]
	private GameObject goReconnectAdsWaitToast;
	[SerializeField]
	private GameObject goInfoAdsWaitToast;

	private const string ANDROID_GAME_ID = "YOUR_ANDROID_GAME_ID";
	private const string IOS_GAME_ID = "YOUR_IOS_GAME_ID";
	private const string rewarded_video_id = "rewardedVideo";

	/// <summary>
	/// The category index of the ad being handled. finishAds reads it, so ShowAd must set it first.
	/// </summary>
	private int currentAdsCategoryIdx;

	private bool isLoadingCompleted = false;

	private static AdsManager mInstance = null;

	public static AdsManager instance {
		get {
			return mInstance;
		}
	}

	/// <summary>
	/// Remaining reward seconds, kept only for SPEED and SCORE; 0 means the reward is not running.
	/// Cooldown deadlines cover SPEED, SCORE and SCORE_PLUS, and DateTime.MinValue means no
	/// cooldown.
	/// </summary>
	private Dictionary<AdsCategory, float> rewardRemainedTime = new Dictionary<AdsCategory, float>();
	private Dictionary<AdsCategory, DateTime> rewardCooldownTime = new Dictionary<AdsCategory, DateTime>();

	private ArrayList observerList = new ArrayList();

	private AdsManager() {
		mInstance = this;
	}

	public void OnAfterDeserialize() {
		Initialize ();
	}

	void Awake() {
		// The entries are seeded before the coroutine starts because loadAdsRemainTime and
		// addObserver index these keys directly.
		rewardRemainedTime.Add(AdsCategory.SPEED, 0);
		rewardRemainedTime.Add(AdsCategory.SCORE, 0);
		rewardCooldownTime.Add(AdsCategory.SPEED, DateTime.MinValue);
		rewardCooldownTime.Add(AdsCategory.SCORE, DateTime.MinValue);
		rewardCooldownTime.Add(AdsCategory.SCORE_PLUS, DateTime.MinValue);

		Initialize();
		StartCoroutine(loadAdsRemainTime());
	}

	private IEnumerator loadAdsRemainTime() {
		while(!DBManager.instance.isReady()) {
			yield return new WaitForSeconds(0.1f);
		}

		rewardRemainedTime[AdsCategory.SPEED] = DBManager.instance.getAdsSpeedRemainTime();
		rewardRemainedTime[AdsCategory.SCORE] = DBManager.instance.getAdsScoreRemainTime();

		// Observers are notified after the restore so that any reward still running from the saved
		// data shows as active.
		notifyRewardRunningStateChanged(AdsCategory.SPEED, rewardRemainedTime[AdsCategory.SPEED] > 0);
		notifyRewardRunningStateChanged(AdsCategory.SCORE, rewardRemainedTime[AdsCategory.SCORE] > 0);

		isLoadingCompleted = true;
	}

	public bool isReady() {
		return isLoadingCompleted;
	}


	void Initialize() {
		Advertisement.Initialize (Application.platform == RuntimePlatform.IPhonePlayer ? IOS_GAME_ID : ANDROID_GAME_ID);
	}

	public void resetRewardScore() {
		rewardScore = 0;
	}

	public void ShowAd(int categoryIdx) {
		currentAdsCategoryIdx = categoryIdx;
		finishAds();
	}

	private void showWaitToast(AdsCategory adsCategory) {
		// The reconnect category uses its own toast; every other category uses the info toast.
		// Either one is hidden again after 5 seconds by hideToast.
		if(adsCategory == AdsCategory.RECONNECT_SCORE) {
			goReconnectAdsWaitToast.SetActive(true);
			StartCoroutine(hideToast(goReconnectAdsWaitToast));
		} else {
			goInfoAdsWaitToast.SetActive(true);
			StartCoroutine(hideToast(goInfoAdsWaitToast));
		}
	}

	public void dismissInfoAdsWaitToast() {
		goInfoAdsWaitToast.SetActive(false);
	}

	private IEnumerator hideToast(GameObject go) {
		yield return new WaitForSeconds(5);
		go.SetActive(false);
	}

	private AdsCategory getCategory(int categoryIdx) {
		// Any index outside 0 to 3 maps to NONE. NONE has no entry in either table, so finishAds
		// then does nothing beyond logging.
		switch(categoryIdx) {
		case 0:
			return AdsCategory.SPEED;
		case 1:
			return AdsCategory.SCORE;
		case 2:
			return AdsCategory.SCORE_PLUS;
		case 3:
			return AdsCategory.RECONNECT_SCORE;
		default:
			return AdsCategory.NONE;
		}
	}
		
	void HandleShowResult (ShowResult result)
	{
		if (result == ShowResult.Finished) {
			finishAds();
		}
	}

	public void addRewardTime(AdsCategory category, float time) {
		// Only SPEED and SCORE accept time. Observers are told the reward is running even if it
		// already was.
		if(rewardRemainedTime.ContainsKey(category)) {
			rewardRemainedTime[category]+=time;
			notifyRewardRunningStateChanged(category, true);
		}
	}

	private void finishAds() {
		Debug.Log("Ad finished " + currentAdsCategoryIdx);

		// The reconnect reward returns early, so it gets neither duration nor cooldown. SCORE_PLUS
		// pays rewardScore, has no duration entry, and then receives a cooldown. SPEED and SCORE
		// get both.
		if(getCategory(currentAdsCategoryIdx) == AdsCategory.RECONNECT_SCORE) {
			ReconnectManager.instance.applyDoubleScore();
			return;
		} else if(getCategory(currentAdsCategoryIdx) == AdsCategory.SCORE_PLUS) {
			ScoreManager.instance.addAdsScore(rewardScore);
		}

		if(rewardRemainedTime.ContainsKey(getCategory(currentAdsCategoryIdx))) {
			rewardRemainedTime[getCategory(currentAdsCategoryIdx)] += getRewardDuration(currentAdsCategoryIdx);
			notifyRewardRunningStateChanged(getCategory(currentAdsCategoryIdx), true);
		}

		if(rewardCooldownTime.ContainsKey(getCategory(currentAdsCategoryIdx))) {
			rewardCooldownTime[getCategory(currentAdsCategoryIdx)] = DateTime.Now.AddSeconds(getCooldown(currentAdsCategoryIdx));
			notifyRewardCoolDownStateChanged(getCategory(currentAdsCategoryIdx), true);
		}
	}

	private float getRewardDuration(int idx) {
		// Each stage holding Advertiser adds 10 seconds. Example: a base of 60 with 2 such stages
		// gives 80 seconds.
		return rewardDurationSec[idx] + (10 * getAdvertiserCount());
	}

	private int getAdvertiserCount() {
		int ret = 0;
		// Every stage from 1 to lastUnlockedStageId must have a registered AbilityController,
		// since getController throws for a missing one.
		for(int i=1;i<=StageManager.instance.lastUnlockedStageId;i++) {
			if(AbilityManager.instance.getController(i).hasAbility(Ability.Advertiser)) {
				ret++;
			}
		}
		return ret;
	}

	private float getCooldown(int idx) {
		// Each Advertiser stage takes 10 seconds off the cooldown. Example: a base of 300 with 2
		// such stages gives a deadline 280 seconds from now.
		return rewardCooldownSec[idx] - (10 * getAdvertiserCount());
	}

	void Update() {
		// Iterates a copy of the keys so that entries can be assigned inside the loop.
		foreach(AdsCategory i in new List<AdsCategory>(rewardRemainedTime.Keys)) {
			if(rewardRemainedTime[i] > 0) {
				rewardRemainedTime[i] -= Time.deltaTime;
				if(rewardRemainedTime[i] <= 0) {
					// Time is clamped at 0 so the stop notification fires only once, on the frame
					// the timer crosses zero.
					rewardRemainedTime[i] = 0;
					notifyRewardRunningStateChanged(i, false);
				}
			}
		}

		foreach(AdsCategory i in new List<AdsCategory>(rewardCooldownTime.Keys)) {
			if(rewardCooldownTime[i] != DateTime.MinValue) {
				if(rewardCooldownTime[i] < DateTime.Now) {
					// The expired deadline is reset to MinValue, which skips this category on
					// later frames, so the end notification fires only once.
					rewardCooldownTime[i] = DateTime.MinValue;
					notifyRewardCoolDownStateChanged(i, false);
				}
			}
		}

		float sps = ScoreManager.instance.getSps(ScoreManager.ALL_STAGE) * rewardScoreMagnification;

		// rewardScore only ever rises here, keeping the peak until resetRewardScore clears it.
		if(sps > rewardScore) {
			rewardScore = sps;
		}
	}

	private void notifyRewardRunningStateChanged(AdsCategory category, bool isRunning) {
		// Iterating backwards lets an observer remove itself during its callback without another
		// observer being skipped.
		for(int i=observerList.Count-1;i>=0;i--) {
			((AdsObserver)observerList[i]).onRewardRunningStateChanged(category, isRunning);
		}

		if(category == AdsCategory.SCORE) {
			ScoreManager.instance.notifyMagnificationChanged();
		}
	}

	private void notifyRewardCoolDownStateChanged(AdsCategory category, bool isCoolDown) {
		for(int i=observerList.Count-1;i>=0;i--) {
			((AdsObserver)observerList[i]).onRewardCooldownStateChanged(category, isCoolDown);
		}
	}

	/// <summary>
	/// Returns the seconds still left on a running reward, whereas the private int overload returns
	/// the configured duration for a category index.
	/// </summary>
	public float getRewardDuration(AdsCategory category) {
		if(rewardRemainedTime.ContainsKey(category)) {
			return rewardRemainedTime[category];
		} else {
			return 0;
		}
	}

	public float getAdsCooldown(AdsCategory category) {
		if(rewardCooldownTime.ContainsKey(category)) {
			// The result is negative once the deadline has passed. For a MinValue deadline it is a
			// very large negative number, and categories without an entry return 0.
			return (float)(rewardCooldownTime[category] - DateTime.Now).TotalSeconds;
		} else {
			return 0;
		}
	}

	public void addObserver(AdsObserver ob) {
		observerList.Add(ob);
		// A new observer gets the current state at once. Cooldown is judged by comparing the
		// deadline with the current time, so a deadline Update has not yet cleared already counts
		// as finished.
		ob.onRewardCooldownStateChanged(AdsCategory.SPEED, rewardCooldownTime[AdsCategory.SPEED] > DateTime.Now);
		ob.onRewardCooldownStateChanged(AdsCategory.SCORE, rewardCooldownTime[AdsCategory.SCORE] > DateTime.Now);
		ob.onRewardCooldownStateChanged(AdsCategory.SCORE_PLUS, rewardCooldownTime[AdsCategory.SCORE_PLUS] > DateTime.Now);
		ob.onRewardRunningStateChanged(AdsCategory.SPEED, rewardRemainedTime[AdsCategory.SPEED] > 0);
		ob.onRewardRunningStateChanged(AdsCategory.SCORE, rewardRemainedTime[AdsCategory.SCORE] > 0);
	}

	public void removeObserver(AdsObserver ob) {
		observerList.Remove(ob);
	}

	public float getPlusScore() {
		return rewardScore;
	}
}
