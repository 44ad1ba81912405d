/*
 * Offers an offline reward when the app resumes. Each resume waits for DBManager, measures the
 * wall-clock gap since the stored last game time, and offers a score through the reconnect panel.
 * The panel then calls applyDoubleScore and getScore. getScore pays the pending score into
 * ScoreManager and records the collection time that the cheat check uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReconnectManager : MonoBehaviour {
    [SerializeField]
    private float reconnectRewardShowingConditionSec;
    [SerializeField]
    private ReconnectPanelController reconnectPanelController;
    [SerializeField]
    private float rewardModifier;
    [SerializeField]
    private float maximumRewardTime;

    private static ReconnectManager mInstance;
    public static ReconnectManager instance {
        get { return mInstance; }
    }

    private DateTime lastGameTime;
    /// <summary>
    /// -1 means no reward has been collected in this run, which disables the first cheat check.
    /// </summary>
    private float lastRewardTime = -1f;
    private float score;
    public bool isCheating = false;

    private ReconnectManager() {
        mInstance = this;
    }

    IEnumerator loadReconnectTime() {
        while (DBManager.instance.isReady() == false) {
            yield return new WaitForSeconds(0.1f);
        }
        calculateReconnectScore(DateTime.Now);
    }

    void OnApplicationPause(bool pause) {
        if (pause == false) {
            StartCoroutine(loadReconnectTime());
        }
    }

    private void calculateReconnectScore(DateTime currentDateTime) {
        lastGameTime = DBManager.instance.getLastGameTime();
        float appRunningTime = Time.realtimeSinceStartup;
        float reconnectSec = (float)((currentDateTime - lastGameTime).TotalSeconds);

        Debug.Log("(appRunningTime - lastRewardTime)  = " + (appRunningTime - lastRewardTime) + ", reconnectSec = " + reconnectSec);

        // Flags a clock moved forward: the wall-clock gap may not exceed the real time elapsed
        // since the last collection in this run. A gap of zero or less, such as after a clock
        // moved back, is flagged too.
        if (lastRewardTime != -1f && appRunningTime - lastRewardTime < reconnectSec) {
            isCheating = true;
        }

        if (reconnectSec <= 0f) {
            isCheating = true;
        }

        // A last game time of DateTime.MinValue gives no reward, and neither does any flagged
        // case.
        if (isCheating || lastGameTime == DateTime.MinValue) {
            Debug.Log("isCheating = " + isCheating);
            return;
        }

        if (reconnectSec > maximumRewardTime) {
            reconnectSec = maximumRewardTime;
        }

        if (reconnectSec > reconnectRewardShowingConditionSec) {
            float sps = DBManager.instance.getSps();

            // Example: a 7200 s gap capped by a maximumRewardTime of 3600, with an sps of 2 and a
            // rewardModifier of 0.5, gives 3600. Two unlocked stages with Negotiator raise the
            // magnification to 1.2, so the offer becomes 4320.
            score = reconnectSec * sps * rewardModifier;
            Debug.Log("reconnect time = " + reconnectSec +", sps = " +  sps + ", score = " + score);

            if (score > 0f) {
                float additionalMagnification = 1f;
                for (int i = 1; i <= StageManager.instance.lastUnlockedStageId; i++) {
                    if (AbilityManager.instance.getController(i).hasAbility(Ability.Negotiator)) {
                        additionalMagnification += 0.1f;
                    }
                }
                score *= additionalMagnification;

                reconnectPanelController.showPanel(score);
            }
        }
    }

    public bool isShowingReconnectScorePanel() {
        return reconnectPanelController.gameObject.activeSelf;
    }

    public void applyDoubleScore() {
        score *= 2f;
        reconnectPanelController.applyDoubleScore(score);

    }

    public void getScore() {
        lastRewardTime = Time.realtimeSinceStartup;
        ScoreManager.instance.addAdsScore(score);
        score = 0f;
        reconnectPanelController.dismiss();
    }
}
