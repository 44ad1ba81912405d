using System.Collections;
using UnityEngine;

/// <summary>
/// A player germ of one stage. It chases the nearest enemy or boss of its stage, eats enemies,
/// takes items and hits bosses. The first one of a stage is the original; doppelgangers copy it.
/// </summary>
public class PlayerController : MonoBehaviour, StatusObserver
{
    [HideInInspector]
    public int stageId;
    [HideInInspector]
    public SpawnController spawnController;
    [HideInInspector]
    public bool isDoppelganger;
    [SerializeField]
    public GameObject goBodyCluster;
    [SerializeField]
    public PlayerGermData germData;
    [SerializeField]
    private Rigidbody2D rbGerm;
    [SerializeField]
    private float lockOnTime;

    private Vector3 lockOnPosition;
    private float lockOnRemainTime;
    private Status status = Status.None;
    private BossController touchingBoss;
    private float bossHitElapsedTime;

    /// <summary>
    /// The original takes its stage's levels and evolution from the database, a doppelganger those
    /// of the original.
    /// </summary>
    public void init()
    {
        if (isDoppelganger)
        {
            PlayerGermData origin = spawnController.getPlayerController().germData;
            germData.sizeLevel = origin.sizeLevel;
            germData.speedLevel = origin.speedLevel;
            germData.attackLevel = origin.attackLevel;
            germData.scoreLevel = origin.scoreLevel;
            germData.evolution = origin.evolution;
        }
        else
        {
            germData.sizeLevel = DBManager.instance.getSizeLevel(stageId);
            germData.speedLevel = DBManager.instance.getSpeedLevel(stageId);
            germData.attackLevel = DBManager.instance.getAttackLevel(stageId);
            germData.scoreLevel = DBManager.instance.getScoreLevel(stageId);
            germData.evolution = DBManager.instance.getGermEvolution(stageId);
        }

        StatusController statusController = StatusManager.instance.getController(stageId);
        statusController.addObserver(this);
        status = statusController.getCurrentStatus();
        updateStat();
    }

    /// <summary>
    /// Each stat is its default plus its per-level gain times its level. Giantization and
    /// Smallization change the size, Haste, Web and Paralysis the speed, while they are on.
    /// </summary>
    private void updateStat()
    {
        germData.size = germData.defaultSize + germData.sizePerLevel * germData.sizeLevel;
        germData.speed = germData.defaultSpeed + germData.speedPerLevel * germData.speedLevel;
        germData.attack = germData.defaultAttack + germData.attackPerLevel * germData.attackLevel;
        germData.score = germData.defaultScore + germData.scorePerLevel * germData.scoreLevel;

        float size = germData.size * (status == Status.Giantization ? 1.5f : status == Status.Smallization ? 0.5f : 1f) * Const.SIZE_CORRECTION;
        transform.localScale = new Vector3(size, size, 1f);
    }

    private float getSpeed()
    {
        switch (status)
        {
            case Status.Haste: return germData.speed * 1.5f;
            case Status.Web: return germData.speed * 0.5f;
            case Status.Paralysis: return 0f;
            default: return germData.speed;
        }
    }

    public void levelUp(int idx)
    {
        switch (idx)
        {
            case UpgradeManager.IDX_SIZE: germData.sizeLevel++; break;
            case UpgradeManager.IDX_SPEED: germData.speedLevel++; break;
            case UpgradeManager.IDX_ATTACK: germData.attackLevel++; break;
            case UpgradeManager.IDX_SCORE: germData.scoreLevel++; break;
        }
        updateStat();
    }

    /// <summary>
    /// Only the original spends the eat count and draws the ability, so a stage pays and gains
    /// once however many doppelgangers evolve with it.
    /// </summary>
    public void evolution()
    {
        int needEatCount = UpgradeManager.instance.getNeedEatCountForEvolution(germData.evolution);
        germData.evolution++;
        if (isDoppelganger)
        {
            return;
        }

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Dominant))
        {
            needEatCount -= (int)(needEatCount * 0.3f);
        }
        StageManager.instance.getController(stageId).subEatCount(needEatCount);
        AbilityManager.instance.addRandomAbility(stageId, germData.evolution);
    }

    public void setLockOn(Vector3 pos)
    {
        lockOnPosition = pos;
        lockOnRemainTime = lockOnTime;
    }

    public void addForce(Vector2 force)
    {
        rbGerm.AddForce(force);
    }

    public void destroyPlayerObject()
    {
        Destroy(gameObject);
    }

    public void onStatusChanged(int stageId, Status status)
    {
        this.status = status;
        updateStat();
    }

    private void OnDestroy()
    {
        StatusManager.instance.getController(stageId).removeObserver(this);
    }

    /// <summary>
    /// Hits a boss once a second for as long as it touches it. Steers towards the lock-on point for a while after a tap, else towards the nearest enemy
    /// or boss. A push from addForce fades as the steering takes over again.
    /// </summary>
    void Update()
    {
        if (touchingBoss != null)
        {
            bossHitElapsedTime += Time.deltaTime;
            if (bossHitElapsedTime >= 1f)
            {
                bossHitElapsedTime = 0f;
                hitBoss(touchingBoss);
            }
        }

        Vector3 target;
        if (lockOnRemainTime > 0f)
        {
            lockOnRemainTime -= Time.deltaTime;
            target = lockOnPosition;
        }
        else
        {
            EnemyController nearest = getNearestEnemy();
            target = nearest == null ? transform.position : nearest.transform.position;
        }

        Vector2 desired = (Vector2)(target - transform.position).normalized * getSpeed() * Const.SPEED_CORRECTION;
        rbGerm.velocity += (desired - rbGerm.velocity) * Mathf.Min(1f, Time.deltaTime * 4f);
    }

    private EnemyController getNearestEnemy()
    {
        EnemyController nearest = null;
        float nearestDist = float.MaxValue;
        foreach (ArrayList list in new[] { spawnController.getEnemyList(), spawnController.getBossList() })
        {
            foreach (EnemyController enemy in list)
            {
                float dist = (enemy.transform.position - transform.position).sqrMagnitude;
                if (dist < nearestDist) { nearest = enemy; nearestDist = dist; }
            }
        }
        return nearest;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        StageController stageController = StageManager.instance.getController(stageId);

        if (collision.tag == "Enemy")
        {
            EnemyController enemy = collision.GetComponent<EnemyController>();
            // An enemy already eaten in this frame is no longer in the list.
            if (enemy.stageId != stageId || status == Status.Anorexia || !spawnController.getEnemyList().Contains(enemy))
            {
                return;
            }

            enemy.playDiedAnimation();
            enemy.destroyEnemyObject();
            addScore(stageController, enemy.score, enemy.transform.position);
            stageController.playSound(0);
            stageController.addEatCount();

            if (enemy.isSpecial)
            {
                StatusManager.instance.getController(stageId).setStatus(StatusManager.instance.getRandomStatus(stageId));
            }
        }
        else if (collision.tag == "Item")
        {
            ItemController item = collision.GetComponent<ItemController>();
            if (item.stageId != stageId || !item.gameObject.activeSelf)
            {
                return;
            }

            addScore(stageController, item.score, item.transform.position);
            item.playGetAnimation();
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
            stageController.playSound(1);

            if (item.type == ItemType.ArousalPotion)
            {
                StatusController statusController = StatusManager.instance.getController(stageId);
                statusController.setStatus(Status.Arousal, statusController.getDuration(Status.Arousal) + item.getAdditionalDuration());
            }
        }
        else if (collision.tag == "Boss")
        {
            BossController boss = collision.GetComponent<BossController>();
            if (boss.stageId != stageId)
            {
                return;
            }

            touchingBoss = boss;
            bossHitElapsedTime = 0f;
            hitBoss(boss);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Boss" && collision.GetComponent<BossController>() == touchingBoss)
        {
            touchingBoss = null;
        }
    }

    private void hitBoss(BossController boss)
    {
        StageController stageController = StageManager.instance.getController(stageId);
        float damage = boss.onHit(germData.attack);
        stageController.addFloatingText(boss.transform.position, string.Format("-{0,1:N1}", damage));
        stageController.playSound(2);
    }

    /// <summary>
    /// germData.score is a fraction, so 0.1 adds 10 % to what is eaten or taken.
    /// </summary>
    private void addScore(StageController stageController, float baseScore, Vector3 position)
    {
        float score = ScoreManager.instance.addScore(stageId, baseScore * (1f + germData.score));
        stageController.addFloatingText(position, string.Format("+{0,1:N1}", score));
    }
}
