/*
 * Keeps a rolling score-per-second estimate by dividing the score added since a cutline time by
 * the seconds elapsed since then. The window starts calculateTimeSec in the past, so the elapsed
 * time is never near zero right after construction or initSps.
 */
using System;
using UnityEngine;

public class SPSData {
    float scorePerSec;
    float totalScore;
    long calculateTimeSec;

    DateTime cutlineTime;

    public SPSData(long sec) {
        this.calculateTimeSec = sec;
        this.cutlineTime = DateTime.Now.AddSeconds(-sec);
        updateSps();
    }

    public void initSps(float initSps) {
        scorePerSec = initSps;
        totalScore = initSps * calculateTimeSec;
        cutlineTime = DateTime.Now.AddSeconds(-calculateTimeSec);
        updateSps();
    }

    public void addSpsData(float score) {
        totalScore += score;
        updateSps();
    }

    public void updateSps() {
        float elapsedTime = (float)(DateTime.Now - cutlineTime).TotalSeconds;

        // Once elapsed time passes twice the window, the window is rebuilt at the last rate. For
        // example, with a 60 s window, at 121 s the total becomes rate*60 over 60 s, so the rate
        // carries over.
        if(elapsedTime > calculateTimeSec*2) {
            cutlineTime = DateTime.Now.AddSeconds(-calculateTimeSec);
            elapsedTime = (float)(DateTime.Now - cutlineTime).TotalSeconds;
            totalScore = scorePerSec * calculateTimeSec;
        }

        scorePerSec = totalScore / elapsedTime;
    }

    public float getSps() {
        return scorePerSec;
    }
}
