/*
 * Runs a step-by-step tutorial. It waits for the database, loads the saved step, then each frame
 * checks only the current step's trigger condition and activates that step's panel once the
 * condition holds. While a step's panel is visible nothing else is evaluated. Hiding a panel
 * through hideGuidePanel is the only way the step advances, so steps are shown strictly in index
 * order. A step beyond every known index turns the guide object off.
 */
using System.Collections;
using UnityEngine;

public class GuideController : MonoBehaviour
{
    public const int IDX_BASIC_INFO = 0;
    public const int IDX_UPGRADE_INFO = 1;
    public const int IDX_STATUS_INFO = 2;
    public const int IDX_SPECIAL_INFO = 3;
    public const int IDX_BOSS_INFO = 4;
    public const int IDX_EVOLUTION_INFO = 5;

    [SerializeField]
    private GameObject[] goGuidePanel;
    [SerializeField]
    private GameObject goUpgradePanel;
    [SerializeField]
    private SpawnController spawnController;
    public int currentGuideStep;

    private bool isLoadingCompleted;
    private float basicSpecialRate;

    private void Start()
    {
        // Keeps the configured special-enemy rate so the special step can put it back after
        // forcing the rate to 1.
        basicSpecialRate = spawnController.specialEnemySpawnRate;
        StartCoroutine(loadGuideStep());
    }

    private IEnumerator loadGuideStep()
    {
        // Polls every 0.1 seconds; until the database is ready, currentGuideStep keeps its default
        // of 0.
        while (!DBManager.instance.isReady())
        {
            yield return new WaitForSeconds(0.1f);
        }
        currentGuideStep = DBManager.instance.getGuideStep();
        isLoadingCompleted = true;
    }

    public bool isReady()
    {
        return isLoadingCompleted;
    }

    private void Update()
    {
        // A visible panel blocks evaluation of later steps. The upgrade panel opening closes the
        // upgrade guide itself, which advances to the status step.
        if(isActivePanel(currentGuideStep))
        {
            if(currentGuideStep == IDX_UPGRADE_INFO && goUpgradePanel.activeSelf)
            {
                hideGuidePanel(IDX_UPGRADE_INFO);
            }
            return;
        }
        switch (currentGuideStep)
        {
            case IDX_BASIC_INFO:
                if(StageManager.instance.getController(1).isUnlockStage)
                {
                    showGuidePanel(IDX_BASIC_INFO);
                }
                break;
            case IDX_UPGRADE_INFO:
                // The threshold is whatever the upgrade manager returns as the cost for arguments
                // 0, 0 and 1.
                if(ScoreManager.instance.getScore() >= UpgradeManager.instance.getNeedScoreForUpgrade(0,0,1f))
                {
                    showGuidePanel(IDX_UPGRADE_INFO);
                }
                break;
            case IDX_STATUS_INFO:
                if(!goUpgradePanel.activeSelf)
                {
                    showGuidePanel(IDX_STATUS_INFO);
                }
                break;
            case IDX_SPECIAL_INFO:
                // Every spawn is made special while this step waits; once any special enemy exists
                // the panel shows and the saved rate is restored.
                spawnController.specialEnemySpawnRate = 1f;
                var enemyList = spawnController.getEnemyList();
                for(int i = enemyList.Count - 1; i >= 0 ; i--)
                {
                    if(((EnemyController)enemyList[i]).isSpecial)
                    {
                        showGuidePanel(IDX_SPECIAL_INFO);
                        spawnController.specialEnemySpawnRate = basicSpecialRate;
                    }
                }
                break;
            case IDX_BOSS_INFO:
                if(spawnController.getBossList().Count > 0)
                {
                    showGuidePanel(IDX_BOSS_INFO);
                }
                break;
            case IDX_EVOLUTION_INFO:
                if(spawnController.getPlayerController().germData.evolution >= 1)
                {
                    showGuidePanel(IDX_EVOLUTION_INFO);
                }
                break;
            default:
                // Deactivating this object also stops Update, so the guide ends here.
                gameObject.SetActive(false);
                break;
        }
    }

    private bool isActivePanel(int idx)
    {
        // An index past the panel array counts as not active, which lets the switch reach its
        // default case.
        if(goGuidePanel.Length <= idx)
        {
            return false;
        }
        return goGuidePanel[idx].activeSelf;
    }

    private void showGuidePanel(int idx)
    {
        goGuidePanel[idx].SetActive(true);
    }
    public void hideGuidePanel(int idx)
    {
        // The step is advanced here, so the next frame evaluates the following step's condition.
        currentGuideStep++;
        goGuidePanel[idx].SetActive(false);
    }

}
