/*
 * Keeps the screen awake while the game runs and maps each Escape press to closing one open panel;
 * when no panel is open it opens the quit panel instead.
 */
using UnityEngine;

public class GlobalSettingManager : MonoBehaviour {

    [SerializeField]
    private GameObject goUpgradePanel;
    [SerializeField]
    private GameObject goTransPanel;
    [SerializeField]
    private GameObject goReconnectPanel;
    [SerializeField]
    private GameObject goQuitPanel;
    [SerializeField]
    private GameObject goSettingsPanel;
    [SerializeField]
    private GameObject goDonationPanel;


    void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            onBackpressed();
        }
	}

    /// <summary>
    /// Checks the panels in a fixed priority order and closes only the first open one, so repeated
    /// presses close them one at a time. An open reconnect panel takes the press without closing
    /// anything, and a second press while the quit panel is shown closes it.
    /// </summary>
    private void onBackpressed() {
        if (goUpgradePanel.activeSelf) {
            goUpgradePanel.SetActive(false);
            return;
        }
        if (goTransPanel.activeSelf) {
            goTransPanel.SetActive(false);
            return;
        }
        if (goDonationPanel.activeSelf) {
            goDonationPanel.SetActive(false);
            return;
        }
        if (goSettingsPanel.activeSelf) {
            goSettingsPanel.SetActive(false);
            return;
        }
        if (goReconnectPanel.activeSelf) {
            return;
        }
        if (goQuitPanel.activeSelf) {
            goQuitPanel.SetActive(false);
            return;
        }
        goQuitPanel.SetActive(true);
    }
}
