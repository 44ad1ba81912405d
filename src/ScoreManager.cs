/*
 * Holds the player's score and the per-stage score-per-second figures, and pushes every change to
 * registered observers. Loading waits for DBManager, then restores the score, the magnification
 * and the sps of every stage plus the ALL_STAGE total; only after that does isReady return true.
 * addScore applies the current magnification and adds the result to the score and to both the
 * stage's and the total's sps data. Update refreshes every sps entry once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour {
    /// <summary>
    /// Key 0 is reserved for the all-stage total, so stage ids start at 1.
    /// </summary>
    public const int ALL_STAGE = 0;
    private const float spsUpdateInterval = 1f;

    [SerializeField]
    private long calculatingTimeSec = 30;
    [SerializeField]
    private long calculatingTimeSecForTotalScore = 300;
    [SerializeField]
    private float score;
    // Magnification values are accumulated as multiple value is added.
    [SerializeField]
    private float persistentMagnification;

    private static ScoreManager mInstance;
    public static ScoreManager instance {
        get { return mInstance; }
    }

    private float passedTime = 0f;
    private bool isLoadingCompleted = false;

    private ArrayList observerList = new ArrayList();

    private Dictionary<int, SPSData> spsMap = new Dictionary<int, SPSData>();

    /// <summary>
    /// The total entry is created here so it exists before loading and before any addScore call;
    /// resetScore recreates it.
    /// </summary>
    private ScoreManager() {
        mInstance = this;

        // for total sps
        spsMap.Add(ALL_STAGE, new SPSData(calculatingTimeSecForTotalScore));
    }

    void Awake() {
        StartCoroutine(loadScore());
    }

    IEnumerator loadScore() {
        while (DBManager.instance.isReady() == false) {
            yield return new WaitForSeconds(0.1f);
        }

        score = DBManager.instance.getScore();

        spsMap[ALL_STAGE].initSps(DBManager.instance.getSps());
        persistentMagnification = DBManager.instance.getMag();

        // Stage entries are created on demand, so an entry already added by an earlier addScore is
        // kept and only re-seeded from stored data.
        for (int stage = 1; stage <= StageManager.instance.maxStage; stage++) {
            if (spsMap.ContainsKey(stage) == false) {
                spsMap.Add(stage, new SPSData(calculatingTimeSec));
            }
            spsMap[stage].initSps(DBManager.instance.getStageSps(stage));
            notifySpsChanged(stage);
        }
        notifyScoreChanged();
        notifySpsChanged(ALL_STAGE);
        notifyMagnificationChanged();

        isLoadingCompleted = true;
    }

    public bool isReady() {
        return isLoadingCompleted;
    }

    /// <summary>
    /// Clears all stage sps data and keeps only a fresh total entry. Stage entries come back lazily
    /// through addScore, and until then observers receive 0 for them.
    /// </summary>
    public void resetScore() {
        score = 10f;
        passedTime = 0f;

        spsMap.Clear();
        spsMap.Add(ALL_STAGE, new SPSData(calculatingTimeSecForTotalScore));

        for (int stage = 1; stage <= StageManager.instance.maxStage; stage++) {
            notifySpsChanged(stage);
        }
        notifyScoreChanged();
        notifySpsChanged(ALL_STAGE);
    }

    private void Update() {
        passedTime += Time.deltaTime;

        // Resets rather than subtracts, so time left over past the second is dropped.
        if (passedTime >= spsUpdateInterval) {
            passedTime = 0f;

            foreach (int stage in spsMap.Keys) {
                spsMap[stage].updateSps();
                notifySpsChanged(stage);
            }
        }
    }

    public void spendScore(float s) {
        score -= s;
        notifyScoreChanged();
    }

    public void addAdsScore(float s) {
        score += s;
        notifyScoreChanged();
    }


    public float addScore(int stageId, float s) {
        // Requires a StatusController registered for stageId, since getMagnification reads its
        // current status.
        float modifiedScore = s * getMagnification(stageId);
        score += modifiedScore;

        spsMap[ALL_STAGE].addSpsData(modifiedScore);

        if (spsMap.ContainsKey(stageId) == false) {
            spsMap.Add(stageId, new SPSData(calculatingTimeSec));
        }
        spsMap[stageId].addSpsData(modifiedScore);

        notifyScoreChanged();
        notifySpsChanged(stageId);

        Debug.Log("Add score id =" + stageId + ", origin score = " + s + ", mod score = " + modifiedScore + ", sps = " + spsMap[stageId].getSps() + ", tsps = " + spsMap[ALL_STAGE].getSps());

        return modifiedScore;
    }

    /// <summary>
    /// Multiplies by 2 for an active SCORE reward and by a status factor, then adds
    /// persistentMagnification instead of multiplying. Example: with the SCORE reward active,
    /// WinterMushroom and a persistent value of 0.5, the result is 2 × 2 + 0.5 = 4.5. Angel and
    /// Arousal draw a random factor between 2 and 3, and Devil one between 0.1 and 0.5.
    /// </summary>
    private float getMagnification(int stageId) {
        float magnification = 1f;
        if (AdsManager.instance.getRewardDuration(AdsCategory.SCORE) > 0f) {
            magnification *= 2;
        }
        if (StatusManager.instance.getController(stageId).getCurrentStatus() == Status.Angel || StatusManager.instance.getController(stageId).getCurrentStatus() == Status.Arousal) {
            magnification *= UnityEngine.Random.Range(2f, 3f);
        }
        else if (StatusManager.instance.getController(stageId).getCurrentStatus() == Status.WinterMushroom) {
            magnification *= 2;
        }
        else if (StatusManager.instance.getController(stageId).getCurrentStatus() == Status.Devil) {
            magnification *= UnityEngine.Random.Range(0.1f, 0.5f);
        }
        magnification += persistentMagnification;

        return magnification;
    }

    /// <summary>
    /// Leaves out the per-stage status factor and returns only the part above 1; with the SCORE
    /// reward active and a persistent value of 0.5 it returns 1.5.
    /// </summary>
    public float getAdditionalMagnificationForDisplay() {
        float magnification = 1f;
        if (AdsManager.instance.getRewardDuration(AdsCategory.SCORE) > 0f) {
            magnification *= 2;
        }
        magnification += persistentMagnification;
        return magnification - 1f;
    }

    public void addMagnification(float mag) {
        persistentMagnification += mag;
        notifyMagnificationChanged();
    }

    public void multipleMagnification(float multiple) {
        persistentMagnification *= multiple;
        notifyMagnificationChanged();
    }

    private void notifySpsChanged(int stage) {
        float sps = 0f;

        // A stage with no entry reports 0 to every observer.
        foreach (ScoreObserever ob in observerList) {
            if (spsMap.ContainsKey(stage)) {
                sps = spsMap[stage].getSps();
            }
            ob.onSpsChanged(stage, sps);
        }
    }

    private void notifyScoreChanged() {
        foreach (ScoreObserever ob in observerList) {
            ob.onScoreChanged(score);
        }
    }

    public void notifyMagnificationChanged() {
        foreach (ScoreObserever ob in observerList) {
            ob.onMagnificationChanged();
        }
    }

    /// <summary>
    /// Sends the current score at once so a new observer starts in sync.
    /// </summary>
    public void addObserver(ScoreObserever ob) {
        observerList.Add(ob);
        ob.onScoreChanged(score);
    }

    public void removeObserver(ScoreObserever ob) {
        observerList.Remove(ob);
    }

    /// <summary>
    /// Calls updateSps before reading, so callers need not wait for the next one-second tick.
    /// </summary>
    public float getSps(int stage) {
        if (spsMap.ContainsKey(stage) == false) {
            return 0f;
        }
        else {
            spsMap[stage].updateSps();
            return spsMap[stage].getSps();
        }
    }

    public float getScore() {
        return score;
    }

    public float getPersistentMagnification() {
        return persistentMagnification;
    }
}
