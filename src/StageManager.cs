/*
 * Tracks which stages are unlocked, as the highest unlocked id, and the StageController registered
 * for each stage. Loading waits for DBManager and restores the unlock state, eat count and boss
 * level for controllers already registered. A controller registered later is unlocked by
 * setController itself when its id is at or below the unlocked id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageManager : MonoBehaviour {
    [SerializeField]
    public int maxStage;

    private static StageManager mInstance;
    public static StageManager instance {
        get { return mInstance; }
    }
    
    public int lastUnlockedStageId;
    private Dictionary<int, StageController> controllerMap = new Dictionary<int, StageController>();

    private bool isLoadingCompleted = false;

    /// <summary>
    /// Compares for equality, so it is true only when the highest unlocked id equals maxStage.
    /// </summary>
    public bool isAllStageUnlocked() {
        return lastUnlockedStageId == maxStage;
    }

    private StageManager() {
        mInstance = this;
    }

    void Awake() {
        StartCoroutine(loadStageInfo());
    }

    IEnumerator loadStageInfo() {
        while(DBManager.instance.isReady() == false) {
            yield return new WaitForSeconds(0.1f);
        }

        lastUnlockedStageId = DBManager.instance.getLastUnlockedStage();

        for (int i = 1; i <= lastUnlockedStageId; i++) {
            if (controllerMap.ContainsKey(i)) {
                controllerMap[i].unlockStage(true);
                controllerMap[i].eatCount = DBManager.instance.getEatCount(i);
                controllerMap[i].setBossLevel(DBManager.instance.getBossLevel(i));
            }
        }

        isLoadingCompleted = true;
    }

    public bool isReady() {
        return isLoadingCompleted;
    }

    public void resetAllStage() {
        foreach (int stageId in controllerMap.Keys) {
            controllerMap[stageId].resetStage();
        }
        // 0 means no stage is unlocked, since stage ids start at 1.
        lastUnlockedStageId = 0;
    }

    public void unlockStage(int stageId) {
        // Only raises the unlocked id, so unlocking a lower stage changes nothing.
        if (lastUnlockedStageId < stageId) {
            lastUnlockedStageId = stageId;
        }
    }

    public bool isUnlockedStage(int stageId) {
        return stageId <= lastUnlockedStageId;
    }

    /// <summary>
    /// Dictionary.Add throws when the same stageId is registered twice.
    /// </summary>
    public void setController(int stageId , StageController c) {
        controllerMap.Add(stageId, c);
        if (stageId <= lastUnlockedStageId) {
            c.unlockStage(true);
        }
    }

    public StageController getController(int stageId) {
        if (!controllerMap.ContainsKey(stageId)) {
            return null;
        }
        return controllerMap[stageId];
    }
}
