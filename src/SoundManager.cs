using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton that keeps the sound switch, hands out the sound effects by index and plays the
/// background music, the boss clip during a boss phase.
/// </summary>
public class SoundManager : MonoBehaviour {
    [SerializeField]
    private AudioClip[] soundEffects;
    [SerializeField]
    private AudioSource bgmPlayer;
    [SerializeField]
    private AudioClip bgmNormal;
    [SerializeField]
    private AudioClip bgmBoss;

    [HideInInspector]
    public bool isSoundOn;

    private static SoundManager mInstance;
    public static SoundManager instance {
        get { return mInstance; }
    }

    private bool isLoadingCompleted = false;
    private bool isBossPhase;

    private SoundManager() {
        mInstance = this;
    }

    void Awake() {
        StartCoroutine(loadSoundSetting());
    }

    IEnumerator loadSoundSetting() {
        while (DBManager.instance.isReady() == false) {
            yield return new WaitForSeconds(0.1f);
        }

        isSoundOn = DBManager.instance.isSoundEnabled();
        playBgm();
        isLoadingCompleted = true;
    }

    public bool isReady() {
        return isLoadingCompleted;
    }

    /// <summary>
    /// The settings panel's button. The choice is saved with the rest of the progress by DBManager.
    /// </summary>
    public void switchSound() {
        isSoundOn = !isSoundOn;
        playBgm();
    }

    public AudioClip getSoundEffect(int idx) {
        return soundEffects[idx];
    }

    /// <summary>
    /// Each stage calls this for its own boss phase; the boss clip plays while any stage has a boss.
    /// </summary>
    public void setBossPhase(bool set) {
        isBossPhase = set;
        foreach (SpawnController spawnController in FindObjectsOfType<SpawnController>()) {
            isBossPhase |= spawnController.getBossList().Count > 0;
        }
        playBgm();
    }

    private void playBgm() {
        if (!isSoundOn) {
            bgmPlayer.Stop();
            return;
        }

        AudioClip clip = isBossPhase ? bgmBoss : bgmNormal;
        if (bgmPlayer.clip != clip || !bgmPlayer.isPlaying) {
            bgmPlayer.clip = clip;
            bgmPlayer.Play();
        }
    }
}
