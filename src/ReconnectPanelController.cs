using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offline-reward panel. Its buttons call AdsManager.ShowAd(3) to double the score, once, and
/// ReconnectManager.getScore to take it.
/// </summary>
public class ReconnectPanelController : MonoBehaviour {
    [SerializeField]
    private Text txtScore;
    [SerializeField]
    private Button btnDouble;

    public void showPanel(float score) {
        txtScore.text = string.Format("+{0,1:N0}", score);
        btnDouble.interactable = true;
        gameObject.SetActive(true);
    }

    public void applyDoubleScore(float score) {
        txtScore.text = string.Format("+{0,1:N0}", score);
        btnDouble.interactable = false;
    }

    public void dismiss() {
        gameObject.SetActive(false);
    }
}
