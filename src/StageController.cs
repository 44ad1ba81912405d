/*
 * Runs one stage's UI and lifecycle. It handles locking and unlocking against the global score,
 * resetting, the eat-count slider, the evolution-ready icon, boss warnings, floating texts, sound
 * effects and ability tooltips. On Awake it registers with StageManager, observes ScoreManager
 * only while locked, and observes LanguageManager for its whole life. Unlocking turns on the
 * SpawnController's spawning; resetting restores the locked panels and calls
 * SpawnController.resetStage. Player data shown here comes from the SpawnController's main player,
 * and each read falls back to a hidden widget or zero when no player exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageController : MonoBehaviour, ScoreObserever, LanguageObserever
{
    [SerializeField]
    public int stageId;
    
    [SerializeField]
    public string stageName;

    [SerializeField]
    public string stageConcept;

    [SerializeField]
    [Header("Score magnification setting")]
    public float upgradeScroeMagnification;

    [SerializeField]
    [Header("Unlock Score setting")]
    public float unlockScore;

    [HideInInspector]
    public bool isUnlockStage;

    [HideInInspector]
    public bool isVisible;

    [SerializeField]
    public int eatCount;

    [SerializeField]
    Text txtStageTitleBeforeUnlocked;
    [SerializeField]
    Text txtStageTitleAfterUnlocked;
    [SerializeField]
    Text txtStageExp;
    [SerializeField]
    UpgradePanelController upgradePanelController;
    [SerializeField]
    SpawnController spawnController;
    [SerializeField]
    GameObject goUpgradePanel;
    [SerializeField]
    GameObject goUnlockedPanel;
    [SerializeField]
    GameObject goUnlockPanel;
    [SerializeField]
    Button btnUnlock;
    [SerializeField]
    Text txtUnlockScoreTxt;
    [SerializeField]
    Canvas canvas;
    [SerializeField]
    GameObject fpFloatingText;
    [SerializeField]
    GameObject goBossWarningBorder;
    [SerializeField]
    GameObject goBossWarningText;
    [SerializeField]
    Collider2D colStage;
    [SerializeField]
    GameObject goEvoImage;
    [SerializeField]
    Slider sliderEat;
    [SerializeField]
    AudioSource sePlayer;
    [SerializeField]
    GameObject goTooltip;
    [SerializeField]
    Text txtTooltipTitle;
    [SerializeField]
    Text txtTooltipExp;

    void Awake()
    {
        // Registering first means StageManager lookups by this stageId already find this
        // controller during unlockStage below.
        StageManager.instance.setController(stageId, this);

        // A stage that is already unlocked is unlocked with forced set, so no score is checked or
        // spent. A locked stage shows its cost and starts listening for score changes to enable
        // the unlock button.
        if (StageManager.instance.isUnlockedStage(stageId))
        {
            unlockStage(true);
        }
        else
        {
            txtUnlockScoreTxt.text = string.Format("{0,1:N0}", unlockScore);
            ScoreManager.instance.addObserver(this);
        }

        LanguageManager.instance.addObserver(this);
    }

    private void OnDestroy()
    {
        ScoreManager.instance.removeObserver(this);
        LanguageManager.instance.removeObserver(this);
    }

    public void showUpgradePanel()
    {
        upgradePanelController.showUpgradePanel(this, spawnController.getPlayerControllerList());
    }

    public void addFloatingText(Vector3 position, string text)
    {
        // Hidden stages skip floating text. Otherwise the text is parented to the canvas, placed
        // at the given position and destroyed after 2 seconds.
        if(!isVisible)
        {
            return;
        }

        GameObject floatingText = Instantiate(fpFloatingText, canvas.transform);
        floatingText.GetComponentInChildren<Text>().text = text;
        floatingText.transform.position = position;
        Destroy(floatingText, 2f);
    }

    public void unlockStage(bool forced)
    {
        // Outside TEST mode, an unforced unlock stops here when the score is below unlockScore.
        // The cost is spent only after every state change below has run.
        if (!Const.TEST)
        {
            if (!forced && ScoreManager.instance.getScore() < unlockScore)
            {
                return;
            }
        }

        Debug.Log("unlock stage " + stageId);
        goUpgradePanel.SetActive(true);
        goUnlockPanel.SetActive(false);
        goUnlockedPanel.SetActive(true);
        isUnlockStage = true;
        spawnController.isSpawning = true;
        // Score updates matter only while locked, so observation stops here and resetStage adds
        // the observer back.
        ScoreManager.instance.removeObserver(this);
        StageManager.instance.unlockStage(stageId);
        updateEatUI();
        updateEvoIcon();

        if (!Const.TEST)
        {
            if (!forced)
            {
                ScoreManager.instance.spendScore(unlockScore);
            }
        }
    }

    public void resetStage()
    {
        goUpgradePanel.SetActive(false);
        goUnlockPanel.SetActive(true);
        goUnlockedPanel.SetActive(false);
        eatCount = 0;
        isUnlockStage = false;
        spawnController.resetStage();
        ScoreManager.instance.addObserver(this);
        updateEatUI();
        updateEvoIcon();

        // Items spawned under this stage are children of it, so they are found here and destroyed.
        // Null entries are skipped.
        ItemController[] items = gameObject.GetComponentsInChildren<ItemController>();

        if (items != null)
        {
            for (int i = items.Length - 1; i >= 0; i--)
            {
                if (items[i] != null)
                {
                    Destroy(items[i].gameObject);
                }
            }
        }
    }

    void updateEatUI()
    {
        // The slider is hidden when the stage has no player, for example right after a reset.
        PlayerController controller = spawnController.getPlayerController();
        if(controller == null)
        {
            sliderEat.gameObject.SetActive(false);
            return;
        }
        int count = UpgradeManager.instance.getNeedEatCountForEvolution(controller.germData.evolution);

        // INVALID means no further evolution, so the slider is hidden.
        if (count == UpgradeManager.INVALID)
        {
            sliderEat.gameObject.SetActive(false);
            return;
        }

        if(!sliderEat.gameObject.activeSelf)
        {
            sliderEat.gameObject.SetActive(true);
        }

        // Dominant lowers the required count by 30 percent, truncated: 10 becomes 7 and 15 becomes
        // 15 − 4 = 11.
        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Dominant))
        {
            count -= (int)(count * 0.3f);
        }

        sliderEat.maxValue = count;
        sliderEat.value = eatCount;

        updateEvoIcon();
    }

    void updateEvoIcon()
    {
        PlayerController controller = spawnController.getPlayerController();
        if (controller == null)
        {
            goEvoImage.SetActive(false);
            return;
        }
        float score = UpgradeManager.instance.getNeedScoreForEvolution(controller.germData.evolution, upgradeScroeMagnification);
        if (score == UpgradeManager.INVALID)
        {
            goEvoImage.SetActive(false);
            return;
        }

        // The icon shows only when the score reaches the evolution cost and the eat slider is
        // full. It reads the slider's values as updateEatUI last set them.
        goEvoImage.SetActive(score <= ScoreManager.instance.getScore() && sliderEat.maxValue <= sliderEat.value);
    }

    public void addEatCount()
    {
        eatCount++;
        updateEatUI();
    }

    public void subEatCount(int count)
    {
        eatCount -= count;
        updateEatUI();
    }

    public void onScoreChanged(float score)
    {
        if (isUnlockStage)
        {
            return;
        }

        // Besides the score check, this stage may be at most one past the last unlocked stage. If
        // stage 2 was last unlocked, stage 3 can be unlocked but stage 4 cannot. TEST mode always
        // enables the button.
        btnUnlock.interactable = Const.TEST || (score >= unlockScore && !(StageManager.instance.lastUnlockedStageId+1 < stageId));
        updateEvoIcon();
    }

    public void onSpsChanged(int stage, float sps)
    {
    }

    internal void setBossPhase(bool set)
    {
        SoundManager.instance.setBossPhase(set);
        
        // The sound manager and both warning objects switch together, so the border and text
        // always match the boss phase.
        goBossWarningBorder.SetActive(set);
        goBossWarningText.SetActive(set);
    }

    public float getTop()
    {
        // Uses this transform's y plus half the collider height, not the collider's own centre.
        return transform.position.y + colStage.bounds.size.y * 0.5f;
    }

    public float getBottom()
    {
        return transform.position.y - colStage.bounds.size.y * 0.5f;
    }

    public int getEvolutionLevel()
    {
        return spawnController.getEvolutionLevel();
    }

    public void onMagnificationChanged()
    {
    }

    public void onVisibilityChanged(bool visible)
    {
        // Unchanged visibility returns early, so the SpawnController is only told about real
        // changes.
        if(isVisible == visible)
        {
            return;
        }

        isVisible = visible;
        spawnController.onVisibilityChanged(visible);
    }

    public int getPlayerGermLevel(int idx)
    {
        PlayerController controller = spawnController.getPlayerController();

        if (controller == null)
        {
            return 0;
        }

        // idx is matched against the GermLevelType constants; an unknown index returns 0, the same
        // as when there is no player.
        switch(idx)
        {
            case GermLevelType.SIZE: return controller.germData.sizeLevel;
            case GermLevelType.SPEED: return controller.germData.speedLevel;
            case GermLevelType.ATTACK: return controller.germData.attackLevel;
            case GermLevelType.SCORE: return controller.germData.scoreLevel;
            default: return 0;
        }
    }

    public int getPlayerGermEvolution()
    {
        PlayerController controller = spawnController.getPlayerController();

        if(controller != null)
        {
            return controller.germData.evolution;
        }
        else
        {
            return 0;
        }
    }

    public void onLanguageChanged()
    {
        updateText();
    }

    void updateText()
    {
        // Both title texts receive the same localized stage name, so the locked and unlocked
        // panels read alike.
        txtStageTitleBeforeUnlocked.text = txtStageTitleAfterUnlocked.text = LanguageManager.instance.getText(stageName);
        txtStageExp.text = LanguageManager.instance.getText(stageConcept);
    }

    public int getBossLevel()
    {
        if(spawnController == null)
        {
            return 0;
        }

        return spawnController.getBossLevel();
    }

    public void setBossLevel(int level)
    {
        // Writes the SpawnController's boss-wave count directly, which changes what getBossLevel
        // returns next.
        spawnController.bossSpawnedCount = level;
    }

    public void playSound(int idx)
    {
        // Sound is skipped for hidden stages or when sound is off.
        if(!isVisible || !SoundManager.instance.isSoundOn)
        {
            return;
        }

        sePlayer.clip = SoundManager.instance.getSoundEffect(idx);
        sePlayer.Play();
    }

    /// <summary>
    /// Shows an ability's title and explanation by its icon. A tap on the panel closes it.
    /// </summary>
    public void showTooltip(Ability ability, RectTransform rt)
    {
        txtTooltipTitle.text = AbilityManager.instance.getTitle(ability);
        txtTooltipExp.text = AbilityManager.instance.getExplanation(ability);
        goTooltip.transform.position = rt.position;
        goTooltip.SetActive(true);
    }

    public void playUnlockSound()
    {
        // Unlike playSound, this plays even when the stage is hidden; only the sound setting is
        // checked.
        if (!SoundManager.instance.isSoundOn)
        {
            return;
        }

        sePlayer.clip = SoundManager.instance.getSoundEffect(4);
        sePlayer.Play();
    }
}
