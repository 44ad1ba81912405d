/*
 * Upgrade panel for one stage's player germs. showUpgradePanel reads the first player controller's
 * data and works out the score cost of each stat upgrade and of evolution, plus the eat count
 * evolution needs. It applies the Sale and Dominant abilities, then fills the texts, the slider
 * and the button states. As a score observer, onScoreChanged re-checks the buttons against the
 * stored costs while the panel is active. upgrade and evolution spend score, change every player
 * controller in the list and call showUpgradePanel again to recompute. dismiss clears the stored
 * stage, list and costs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanelController : MonoBehaviour, ScoreObserever {

    [SerializeField] Text txtTitle;
    [SerializeField] Text txtSizeCurrent;
    [SerializeField] Text txtSizeUpgrade;
    [SerializeField] Text txtSpeedCurrent;
    [SerializeField] Text txtSpeedUpgrade;
    [SerializeField] Text txtAttackCurrent;
    [SerializeField] Text txtAttackUpgrade;
    [SerializeField] Text txtScoreCurrent;
    [SerializeField] Text txtScoreUpgrade;
    [SerializeField] Text txtSizeScore;
    [SerializeField] Text txtSpeedScore;
    [SerializeField] Text txtAttackScore;
    [SerializeField] Text txtScoreScore;
    [SerializeField] Button btnSizeUpgrade;
    [SerializeField] Button btnSpeedUpgrade;
    [SerializeField] Button btnAttackUpgrade;
    [SerializeField] Button btnScoreUpgrade;
    [SerializeField] Text txtEvolutionScore;
    [SerializeField] Text txtEvolutionText;
    [SerializeField] Button btnEvolutione;
    [SerializeField] GameObject goEatInfo;
    [SerializeField] Slider sliderEat;
    [SerializeField] Text txtEatCountText;

    /// <summary>
    /// Eat count evolution needs, already reduced by Dominant, compared with the stage's eatCount.
    /// UpgradeManager.INVALID hides the slider and eat info.
    /// </summary>
    int needEatCount;


    /// <summary>
    /// Costs stored by showUpgradePanel after any Sale halving, so onScoreChanged and upgrade check
    /// the same values that are displayed; UpgradeManager.INVALID means no further step.
    /// </summary>
    float sizeUpgradeScore;
    float speedUpgradeScore;
    float attackUpgradeScore;
    float scoreUpgradeScore;
    float evolutionScore;
    /// <summary>
    /// Set by showUpgradePanel and nulled by dismiss. The activeSelf check in onScoreChanged keeps
    /// it from reading them once dismiss has hidden the panel.
    /// </summary>
    StageController currentStageController;
    ArrayList currentPlayerControllerList;

    public void Awake() {
        // Registered in Awake, so every score change calls onScoreChanged, even while the panel is
        // hidden.
        ScoreManager.instance.addObserver(this);
    }

    /// <summary>
    /// Left empty, since the panel only reacts to score changes.
    /// </summary>
    public void onMagnificationChanged() {
    }

    public void onScoreChanged(float currentScore) {
        // A hidden panel skips the refresh; showUpgradePanel recomputes everything when it opens.
        if (!this.gameObject.activeSelf) return;
        // INVALID marks a stat with no further upgrade; such a button stays disabled whatever the
        // score.
        btnSizeUpgrade.interactable = sizeUpgradeScore != UpgradeManager.INVALID && currentScore >= sizeUpgradeScore;
        btnSpeedUpgrade.interactable = speedUpgradeScore != UpgradeManager.INVALID && currentScore >= speedUpgradeScore;
        btnAttackUpgrade.interactable = attackUpgradeScore != UpgradeManager.INVALID && currentScore >= attackUpgradeScore;
        btnScoreUpgrade.interactable = scoreUpgradeScore != UpgradeManager.INVALID && currentScore >= scoreUpgradeScore;

        // The stage's eat count is read again at each score change, so eating progress shows here
        // only when the score also changes.
        int eatCount = currentStageController.eatCount;
        btnEvolutione.interactable = evolutionScore != UpgradeManager.INVALID && currentScore >= evolutionScore && eatCount >= needEatCount;
       
        // This uses the stored needEatCount, which already has the Dominant cut, and clamps the
        // slider at its maximum; for example, 20 eaten of 11 shows a full bar with the text 20/11.
        if (needEatCount != UpgradeManager.INVALID) {
            sliderEat.maxValue = needEatCount;
            sliderEat.value = eatCount >= needEatCount ? needEatCount : eatCount;
            txtEatCountText.text = string.Format("{0,1:N0}/{1,1:N0}", eatCount, needEatCount);
        }
    }

    /// <summary>
    /// Left empty; per-stage score-per-second updates are not shown on this panel.
    /// </summary>
    public void onSpsChanged(int stage, float sps) {
    }

    public void dismiss() {
        currentStageController = null;
        currentPlayerControllerList = null;

        // Cleared to 0 here, not INVALID, so stale costs from the last opened stage are not kept once
        // the panel closes.
        sizeUpgradeScore = 0;
        speedUpgradeScore = 0;
        attackUpgradeScore = 0;
        scoreUpgradeScore = 0;
        evolutionScore = 0;
        needEatCount = 0;
        gameObject.SetActive(false);
    }

    public void showUpgradePanel(StageController stageController, ArrayList playerControllerList) {
        currentStageController = stageController;
        currentPlayerControllerList = playerControllerList;
        // Only element 0 fills the display, while upgrades apply to every entry. The list must
        // hold at least one PlayerController, or the index throws.
        PlayerController playerController = (PlayerController)playerControllerList[0];
        // The title is the modifier text for the current evolution, a space, then the localized
        // stage name.
        txtTitle.text = UpgradeManager.instance.getEvolutionModifier(playerController.germData.evolution) + " " + LanguageManager.instance.getText(stageController.stageName);

        txtSizeCurrent.text = string.Format("{0,1:N1}", playerController.germData.size);
        txtSpeedCurrent.text = string.Format("{0,1:N1}", playerController.germData.speed);
        txtAttackCurrent.text = string.Format("{0,1:N1}", playerController.germData.attack);
        // Score is stored as a fraction and shown as a percent, so 0.25 shows +25.0%.
        txtScoreCurrent.text = string.Format("+{0,1:N1}%", playerController.germData.score * 100);
        Debug.Log("score = " + playerController.germData.score);

        // The upgrade column shows the fixed increment per level, not the next total.
        txtSizeUpgrade.text = string.Format("+{0,1:N1}", playerController.germData.sizePerLevel);
        txtSpeedUpgrade.text = string.Format("+{0,1:N1}", playerController.germData.speedPerLevel);
        txtAttackUpgrade.text = string.Format("+{0,1:N1}", playerController.germData.attackPerLevel);
        txtScoreUpgrade.text = string.Format("+{0,1:N1}%", playerController.germData.scorePerLevel * 100);

        // Each stat's cost depends on that stat's own level, the shared evolution level and the
        // stage's cost multiplier, and the four costs are computed the same way.
        sizeUpgradeScore = UpgradeManager.instance.getNeedScoreForUpgrade(playerController.germData.sizeLevel, 
            playerController.germData.evolution, stageController.upgradeScroeMagnification);

        speedUpgradeScore = UpgradeManager.instance.getNeedScoreForUpgrade(playerController.germData.speedLevel, 
            playerController.germData.evolution, stageController.upgradeScroeMagnification);

        attackUpgradeScore = UpgradeManager.instance.getNeedScoreForUpgrade(playerController.germData.attackLevel, 
            playerController.germData.evolution, stageController.upgradeScroeMagnification);

        scoreUpgradeScore = UpgradeManager.instance.getNeedScoreForUpgrade(playerController.germData.scoreLevel, 
            playerController.germData.evolution, stageController.upgradeScroeMagnification);

        // When this stage has the Sale ability, it halves the four stat costs but not the
        // evolution cost, so 1,000 becomes 500; the halved value is what is displayed, checked and
        // spent.
        if(AbilityManager.instance.getController(stageController.stageId).hasAbility(Ability.Sale)) {
            sizeUpgradeScore *= 0.5f;
            speedUpgradeScore *= 0.5f;
            attackUpgradeScore *= 0.5f;
            scoreUpgradeScore *= 0.5f;
        }

        // Evolution cost and eat requirement come from the current evolution level. An INVALID
        // cost switches the label to the ID_MAXIMUM text.
        evolutionScore = UpgradeManager.instance.getNeedScoreForEvolution(
            playerController.germData.evolution, stageController.upgradeScroeMagnification);
        needEatCount = UpgradeManager.instance.getNeedEatCountForEvolution(playerController.germData.evolution);

        // Score is read once, so every button state below is checked against the same value.
        int eatCount = stageController.eatCount;
        float currentScore = ScoreManager.instance.getScore();

        btnSizeUpgrade.interactable = sizeUpgradeScore != UpgradeManager.INVALID && currentScore >= sizeUpgradeScore;
        btnSpeedUpgrade.interactable = speedUpgradeScore != UpgradeManager.INVALID && currentScore >= speedUpgradeScore;
        btnAttackUpgrade.interactable = attackUpgradeScore != UpgradeManager.INVALID && currentScore >= attackUpgradeScore;
        btnScoreUpgrade.interactable = scoreUpgradeScore != UpgradeManager.INVALID && currentScore >= scoreUpgradeScore;

        // A cost at INVALID shows a dash; otherwise N0 shows a whole number with group separators.
        txtSizeScore.text = sizeUpgradeScore != UpgradeManager.INVALID ? string.Format("{0,1:N0}", sizeUpgradeScore) : "-";
        txtSpeedScore.text = speedUpgradeScore != UpgradeManager.INVALID ? string.Format("{0,1:N0}", speedUpgradeScore) : "-";
        txtAttackScore.text = attackUpgradeScore != UpgradeManager.INVALID ? string.Format("{0,1:N0}", attackUpgradeScore) : "-";
        txtScoreScore.text = scoreUpgradeScore != UpgradeManager.INVALID ? string.Format("{0,1:N0}", scoreUpgradeScore) : "-";

        txtEvolutionScore.text = evolutionScore != UpgradeManager.INVALID ? string.Format("{0,1:N0}", evolutionScore) : "-";
        txtEvolutionText.text = evolutionScore != UpgradeManager.INVALID ? LanguageManager.instance.getText("ID_EVOLUTION") : LanguageManager.instance.getText("ID_MAXIMUM");

        if (needEatCount != UpgradeManager.INVALID) {
            if (AbilityManager.instance.getController(stageController.stageId).hasAbility(Ability.Dominant)) {
                // Dominant drops 30% of the requirement, rounded toward zero, e.g. 15 becomes 15 -
                // 4 = 11. The button state below checks the reduced count.
                needEatCount -= (int)(needEatCount * 0.3f);
            }
            sliderEat.maxValue = needEatCount;
            sliderEat.value = eatCount >= needEatCount ? needEatCount : eatCount;
            txtEatCountText.text = string.Format("{0,1:N0}/{1,1:N0}", eatCount, needEatCount);
            // The slider and eat info appear only when an eat requirement exists; the else branch
            // hides both when needEatCount is INVALID.
            sliderEat.gameObject.SetActive(true);
            goEatInfo.SetActive(true);
        } else {
            sliderEat.gameObject.SetActive(false);
            goEatInfo.SetActive(false);
        }
        // This runs after the Dominant cut, so evolution is checked against the reduced eat count
        // as well as the score.
        btnEvolutione.interactable = evolutionScore != UpgradeManager.INVALID && currentScore >= evolutionScore && eatCount >= needEatCount;
            
        // Activated last, so the panel appears with every value filled, and onScoreChanged starts
        // refreshing it.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// idx selects a stat through UpgradeManager's IDX constants; an idx matching no case leaves
    /// needScore at 0.
    /// </summary>
    public void upgrade(int idx) {

        float needScore = 0;
        switch (idx) {
            case UpgradeManager.IDX_SIZE:
                needScore = sizeUpgradeScore;
                break;
            case UpgradeManager.IDX_SPEED:
                needScore = speedUpgradeScore;
                break;
            case UpgradeManager.IDX_ATTACK:
                needScore = attackUpgradeScore;
                break;
            case UpgradeManager.IDX_SCORE:
                needScore = scoreUpgradeScore;
                break;
        }

        // This rejects the click when the score is short or the stat is at INVALID, repeating the
        // check that the button state already makes.
        if (ScoreManager.instance.getScore() < needScore || needScore == UpgradeManager.INVALID) return;

        // The cost is spent once, not once per controller, while every controller in the list
        // levels up.
        ScoreManager.instance.spendScore(needScore);
        foreach(PlayerController controller in currentPlayerControllerList) {
            controller.levelUp(idx);
        }
        // Showing the panel again recomputes the costs from the new level and updates all texts
        // and buttons.
        showUpgradePanel(currentStageController, currentPlayerControllerList);
    }

    public void evolution() {
        // Only the score is checked here; the eat requirement and the INVALID case are left to the
        // button's interactable state.
        if (ScoreManager.instance.getScore() < evolutionScore) return;

        // The evolution cost is spent once for all controllers. Showing the panel again then loads
        // the next evolution's costs and eat requirement.
        ScoreManager.instance.spendScore(evolutionScore);
        foreach (PlayerController controller in currentPlayerControllerList) {
            controller.evolution();
        }
        showUpgradePanel(currentStageController, currentPlayerControllerList);
    }
}
