/*
 * Panel for the transcendence reset. Showing it previews the persistent score magnification before
 * and after multiplying by multipleMagnification, and it enables the button only when every stage
 * is unlocked. Confirming resets stages, statuses, score and reward score, multiplies the
 * magnification, calls the database manager's transcendence and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranscendencePanelController : MonoBehaviour {

    [SerializeField] Text txtTitle;
    [SerializeField] Text txtTranscendenceInfo;
    [SerializeField] Text txtTranscendence;
    [SerializeField] Text txtMagInfo;
    [SerializeField] Button btnTranscendence;
    [SerializeField] float multipleMagnification;

    public void dismiss() {
        gameObject.SetActive(false);
    }

    public void showTranscendencePanel() {
        float currentMag = ScoreManager.instance.getPersistentMagnification();
        // N0 drops decimals, so a magnification of 1.5 with a multiplier of 2 shows 150% → 300%.
        txtMagInfo.text = string.Format("{0,1:N0}% → {1,1:N0}%", currentMag * 100, currentMag * 100 * multipleMagnification);
        btnTranscendence.interactable = StageManager.instance.isAllStageUnlocked();
        gameObject.SetActive(true);
    }

    public void transcendence() {
        StageManager.instance.resetAllStage();
        StatusManager.instance.resetAllStatus();

        ScoreManager.instance.multipleMagnification(multipleMagnification);
        ScoreManager.instance.resetScore();

        AdsManager.instance.resetRewardScore();
        DBManager.instance.transcendence();
        dismiss();
    }
}
