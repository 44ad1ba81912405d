/*
 * Spawns and tracks one stage's player germs, ordinary and special enemies, bosses, items, arousal
 * potions and mushrooms. Update runs the timers only while isSpawning is set and no boss is alive.
 * In that case it checks the boss timer before the enemy timer, adds one missing player per frame
 * up to the ability-adjusted count, and advances the ability timers. Spawned controllers go into
 * playerList, enemyList and bossList. Other objects read these through the getters and shrink them
 * through removeEnemy and removeBoss. resetStage empties all three lists and stops running
 * coroutines, and StageController.unlockStage sets isSpawning again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpawnController : MonoBehaviour
{
    [SerializeField]
    int stageId;

    [SerializeField]
    [Header("Player setting")]
    GameObject pfPlayer;
    [SerializeField]
    int playerCount;
    /// <summary>
    /// Holds PlayerController entries. Index 0 is the main player read by getPlayerController, and
    /// any entry added after it is flagged as a doppelganger when spawned.
    /// </summary>
    ArrayList playerList = new ArrayList();

    [SerializeField]
    [Header("Enemy setting")]
    GameObject[] pfEnemy;
    [SerializeField]
    float enemySpawnTime;
    /// <summary>
    /// Holds EnemyController entries from both timed spawns and splits; removeEnemy drops single
    /// entries and removeAllEnemies empties it.
    /// </summary>
    ArrayList enemyList = new ArrayList();

    [SerializeField]
    [Header("Special Enemy setting")]
    GameObject[] pfEnemySpecial;
    [SerializeField]
    public float specialEnemySpawnRate;

    [SerializeField]
    [Header("Boss setting")]
    GameObject[] pfBoss;
    [SerializeField]
    float bossSpawnTime;
    [SerializeField]
    int bossCount;
    /// <summary>
    /// While this list is non-empty, Update returns at once, so no spawn or ability timer advances
    /// during a boss wave.
    /// </summary>
    ArrayList bossList = new ArrayList();
    /// <summary>
    /// Counts boss waves, not bosses: spawnBoss increments it once per call however many bosses it
    /// creates. It is returned as the boss level and can be overwritten through
    /// StageController.setBossLevel.
    /// </summary>
    public int bossSpawnedCount;

    [SerializeField]
    [Header("Others")]
    Collider2D colStage;

    [HideInInspector]
    public bool isSpawning;

    float enemySpawnElapsedTime;
    float bossSpawnElapsedTime;
    /// <summary>
    /// Copied into each new object's goBodyCluster so that anything spawned while the stage is
    /// hidden starts hidden too.
    /// </summary>
    bool isVisible;
    bool isTimestop;
    float timestopElapsedTime;
    float arousalPotionSpawnElapsedTime;
    float sporeSpawnElapsedTime;

    private void Awake()
    {
        bossSpawnElapsedTime = 0;
        enemySpawnElapsedTime = 0;

    }

    void Update()
    {
        // During a boss wave everything pauses: both spawn timers freeze, lost players are not
        // replaced and the ability timers stop.
        if (!isSpawning || bossList.Count > 0)
        {
            return;
        }

        enemySpawnElapsedTime += Time.deltaTime;
        bossSpawnElapsedTime += Time.deltaTime;

        float tmpEnemySpawnTime = getEnemySpawnTime();
        float tmpBossSpawnTime = getBossSpawnTime();

        // A computed spawn time of exactly zero disables that kind of spawn. The boss is checked
        // first, so on a frame where both are due only the boss spawns, and both timers restart
        // from zero.
        if (tmpBossSpawnTime != 0f && bossSpawnElapsedTime >= tmpBossSpawnTime)
        {
            bossSpawnElapsedTime = 0;
            enemySpawnElapsedTime = 0;
            spawnBoss();
        }
        else if (tmpEnemySpawnTime != 0f && enemySpawnElapsedTime >= tmpEnemySpawnTime)
        {
            // Subtracting instead of zeroing keeps the overshoot so the average rate holds: with
            // an interval of 2 and elapsed 2.3, 0.3 carries over. At most one enemy spawns per
            // frame even if several intervals passed.
            enemySpawnElapsedTime -= tmpEnemySpawnTime;

            spawnEnemy();
        }

        // Only one player is created per call, so several missing players are refilled over
        // successive frames.
        if (playerList.Count < getPlayerCount())
        {
            spawnPlayer();
        }

        applyAbility();
    }

    /// <summary>
    /// Each owned ability has its own timer. Its item spawns once the timer exceeds 60 seconds, and
    /// then the timer restarts from zero. A timer keeps its value while the ability is not owned
    /// and resumes from there.
    /// </summary>
    private void applyAbility()
    {
        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.ArousalPotion))
        {
            arousalPotionSpawnElapsedTime += Time.deltaTime;

            if (arousalPotionSpawnElapsedTime > 60f)
            {
                arousalPotionSpawnElapsedTime = 0f;

                spawnArousalPotion();
            }
        }

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Spore))
        {
            sporeSpawnElapsedTime += Time.deltaTime;

            if (sporeSpawnElapsedTime > 60f)
            {
                sporeSpawnElapsedTime = 0f;

                spawnMushroom();
            }
        }
    }

    /// <summary>
    /// A mushroom grows at a random point of the stage, where the spore effect shows.
    /// </summary>
    void spawnMushroom()
    {
        Bounds bounds = colStage.bounds;
        Vector3 pos = new Vector3(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y), 0f);
        // Only the spore effect is destroyed after 1 second. The mushroom stays, is linked back to
        // this stage and is added to the global mushroom count.
        Destroy(Instantiate(AbilityManager.instance.pfSpore, pos, Quaternion.identity, transform), 1f);

        MushroomController mushroom = Instantiate(AbilityManager.instance.pfMushroom, pos, Quaternion.identity, transform).GetComponent<MushroomController>();
        mushroom.stageId = stageId;
        mushroom.tfStage = transform;
        mushroom.spawnController = this;
        AbilityManager.instance.mushroomCount++;
    }

    /// <summary>
    /// The enemy timer starts again from zero, so that no enemy spawns before the player on the next
    /// unlock, and split and drop coroutines still running stop.
    /// </summary>
    public void resetStage()
    {
        // Spawning stops first, so the next Update does nothing, and in particular does not refill
        // the players removed below, until the stage is unlocked again.
        isSpawning = false;
        enemySpawnElapsedTime = 0;
        StopAllCoroutines();
        removeAllEnemies();
        removeAllPlayers();
        removeAllBosses();
    }

    /// <summary>
    /// Doppelganger and CellDivision each double the base count, so a base of 1 with both abilities
    /// keeps 4 players.
    /// </summary>
    int getPlayerCount()
    {
        int cnt = playerCount;

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Doppelganger))
        {
            cnt *= 2;
        }

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.CellDivision))
        {
            cnt *= 2;
        }

        return cnt;
    }

    /// <summary>
    /// The multipliers stack. A base of 10 with the SPEED reward active, Agro and the
    /// TruffleMushroom status gives 10 × 0.5 × 0.66 × 0.2 = 0.66 seconds between enemies.
    /// </summary>
    float getEnemySpawnTime()
    {
        float time = enemySpawnTime;

        if (AdsManager.instance.getRewardDuration(AdsCategory.SPEED) > 0f)
        {
            time *= 0.5f;
        }

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Agro))
        {
            time *= 0.66f;
        }

        if (StatusManager.instance.getController(stageId).getCurrentStatus() == Status.TruffleMushroom)
        {
            time *= 0.2f;
        }

        return time;
    }

    /// <summary>
    /// Radar takes a flat 30 seconds off the boss interval, so 120 becomes 90.
    /// </summary>
    float getBossSpawnTime()
    {
        float time = bossSpawnTime;

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Radar))
        {
            time -= 30f;
        }

        return time;
    }

    /// <summary>
    /// The score is baseScore scaled by a random factor between 0.5 and 1.5, so 100 becomes 50 to
    /// 150. The item is then pushed in a random direction, with each axis between -5 and 5 before
    /// correction.
    /// </summary>
    public void spawnItem(Vector3 pos, float baseScore, GameObject pfItem, bool isGolden)
    {
        ItemController item = Instantiate(pfItem, pos, Quaternion.identity, transform).GetComponent<ItemController>();
        item.setScore(baseScore * Random.Range(0.5f, 1.5f));
        item.spawnController = this;
        item.stageId = stageId;

        if (isGolden)
        {
            item.setGoldItem();
        }

        item.addForce(new Vector2(Random.Range(-5f, 5f), Random.Range(-5f, 5f)) * Const.FORCE_CORRECTION);
    }

    /// <summary>
    /// The drops are spread over about 2 seconds, waiting 2/count between them, so 4 items come one
    /// every 0.5 seconds. A count of zero spawns nothing. The coroutine runs on this component, so
    /// resetStage's StopAllCoroutines cancels drops that are still pending.
    /// </summary>
    public void spawnItems(Vector3 pos, int count, float baseScore, GameObject[] pfDroppedItem, bool isGolden)
    {
        StartCoroutine(spawnItemSequentially(pos, count, baseScore, pfDroppedItem, isGolden));
    }

    IEnumerator spawnItemSequentially(Vector3 pos, int count, float baseScore, GameObject[] pfDroppedItem, bool isGolden)
    {
        for (int i = 0; i < count; i++)
        {
            spawnItem(pos, baseScore, pfDroppedItem[Random.Range(0, pfDroppedItem.Length)], isGolden);
            yield return new WaitForSeconds(2f / count);
        }
    }

    public int getBossLevel()
    {
        return bossSpawnedCount;
    }

    public ArrayList getPlayerControllerList()
    {
        return playerList;
    }

    /// <summary>
    /// The damage shown is what onHit returns, not the raw attack. That attack is the main player's
    /// attack scaled by the touch correction. The text is formatted to one decimal and placed above
    /// the boss's centre by half its collider height.
    /// </summary>
    public void attackBossByTouch(BossController bController)
    {

        if (bController == null)
        {
            return;
        }

        StageManager.instance.getController(stageId).playSound(5);
        float attack = getPlayerController().germData.attack
            * Const.BOSS_TOUCH_DAMAGE_CORRECTION;

        float damage = bController.onHit(attack);
        StageManager.instance.getController(stageId).addFloatingText(
            bController.transform.position + new Vector3(0f, bController.GetComponent<Collider2D>().bounds.size.y * 0.5f, 0f)
            , string.Format("-{0,1:N1}", damage)
            );
    }

    /// <summary>
    /// Returns 0 when there is no player, instead of reading germData.
    /// </summary>
    public int getEvolutionLevel()
    {
        if (playerList.Count > 0)
        {
            return getPlayerController().germData.evolution;
        }

        return 0;
    }

    public void setLockOn(Vector3 pos)
    {
        foreach (PlayerController pc in playerList)
        {
            pc.setLockOn(pos);
        }
    }

    /// <summary>
    /// Only each object's goBodyCluster is toggled; the spawned objects themselves stay active.
    /// </summary>
    public void onVisibilityChanged(bool visible)
    {
        isVisible = visible;
        for (int i = playerList.Count-1; i >= 0; i--)
        {
            ((PlayerController)playerList[i]).goBodyCluster.SetActive(visible);
        }

        for (int i = enemyList.Count-1; i >= 0; i--)
        {
            ((EnemyController)enemyList[i]).goBodyCluster.SetActive(visible);
        }

        for (int i = bossList.Count-1; i >= 0; i--)
        {
            ((EnemyController)bossList[i]).goBodyCluster.SetActive(visible);
        }
    }

    /// <summary>
    /// The fields are assigned before init runs. The first player becomes the original, and any
    /// later one is marked as a doppelganger. The position is the stage centre with an x jitter of
    /// up to ±0.1.
    /// </summary>
    void spawnPlayer()
    {
        GameObject go = Instantiate(pfPlayer, transform);
        PlayerController controller = go.GetComponent<PlayerController>();
        controller.stageId = stageId;
        controller.goBodyCluster.SetActive(isVisible);
        controller.spawnController = this;
        controller.isDoppelganger = playerList.Count != 0;
        controller.init();

        go.transform.position = new Vector3(
            colStage.bounds.center.x + Random.Range(-0.1f, 0.1f)
            , colStage.bounds.center.y
            , 0
            );

        playerList.Add(controller);
    }

    void spawnEnemy()
    {
        GameObject go;

        // Random.value is compared against the adjusted rate, so a rate of 0.2 makes about one
        // spawn in five special and a rate of 1 or more makes every spawn special.
        if (Random.value < getSpecialEnemySpawnRate())
        {
            go = Instantiate(pfEnemySpecial[Random.Range(0, pfEnemySpecial.Length)], transform);
        }
        else
        {
            go = Instantiate(pfEnemy[Random.Range(0, pfEnemy.Length)], transform);
        }

        // Range(0, 5) yields 0 to 4. getLocation and getForce map 0 to entering from below moving
        // up, 1 to entering from above moving down, and 2 to entering from the left moving right.
        // Both 3 and 4 fall to the default and enter from the right moving left, so that side is
        // picked twice as often.
        int dir = Random.Range(0, 5);
        EnemyController controller = go.GetComponent<EnemyController>();
        controller.stageId = stageId;
        controller.goBodyCluster.SetActive(isVisible);
        controller.spawnController = this;
        controller.generateRandomStat();
        // The enemy's random evolution is based on the main player's current evolution.
        controller.setRandomEvolution(getPlayerController().germData.evolution);
        Transform tr = go.transform;
        // The offset by the scaled size places the enemy just outside the stage edge rather than
        // on it.
        tr.position = getLocation(dir, controller.germData.size * Const.SIZE_CORRECTION);
        // The negated force serves as the up vector of the rotation, so the enemy's up side faces
        // away from where it is headed.
        tr.rotation = Quaternion.LookRotation(Vector3.forward, -getForce(dir, tr.position));
        controller.addForce(
            getForce(dir, tr.position)
            * controller.germData.speed * Const.SPEED_CORRECTION
            );

        enemyList.Add(controller);
    }

    void spawnArousalPotion()
    {
        GameObject go = Instantiate(AbilityManager.instance.pfArousalPotion, transform);
        ItemController item = go.GetComponent<ItemController>();
        item.stageId = stageId;
        item.spawnController = this;

        // These bounds cover the whole stage collider, so the potion can land anywhere inside it,
        // edges included.
        Vector2 extents = colStage.bounds.size * 0.5f;
        Vector2 center = colStage.bounds.center;
        float minX = center.x - extents.x;
        float maxX = center.x + extents.x;
        float maxY = center.y + extents.y;
        float minY = center.y - extents.y;
        
        go.transform.position = new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), 0f);
    }

    /// <summary>
    /// Returns null when no player exists; callers that use the result must handle that case.
    /// </summary>
    public PlayerController getPlayerController()
    {
        if (playerList.Count == 0)
        {
            return null;
        }

        return (PlayerController)playerList[0];
    }

    /// <summary>
    /// The two multipliers stack, so 0.1 with Collector and the KoreanGiantMushroom status becomes
    /// 0.1 × 1.5 × 5 = 0.75.
    /// </summary>
    float getSpecialEnemySpawnRate()
    {
        float rate = specialEnemySpawnRate;

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Collector))
        {
            rate *= 1.5f;
        }

        if (StatusManager.instance.getController(stageId).getCurrentStatus() == Status.KoreanGiantMushroom)
        {
            rate *= 5f;
        }

        return rate;
    }

    /// <summary>
    /// Ordinary enemies are cleared before the wave. bossCount bosses spawn, plus one with
    /// GroupHunting, each near the stage centre. setBossPhase(true) is repeated for every boss, and
    /// the wave count rises once at the end, even when the count is zero and no boss appears.
    /// </summary>
    void spawnBoss()
    {
        removeAllEnemies();
        int cnt = bossCount;

        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.GroupHunting))
        {
            cnt++;
        }

        for (int i = 0; i < cnt; i++)
        {
            GameObject go = Instantiate(
                pfBoss[Random.Range(0, pfBoss.Length)],
                transform);



            BossController controller = go.GetComponent<BossController>();
            controller.stageId = stageId;
            controller.goBodyCluster.SetActive(isVisible);
            controller.spawnController = this;
            controller.updateStatus();

            go.transform.position = new Vector3(
                colStage.bounds.center.x + Random.Range(-0.1f, 0.1f)
                , colStage.bounds.center.y
                , 0
                );

            bossList.Add(controller);
            StageManager.instance.getController(stageId).setBossPhase(true);
        }

        bossSpawnedCount++;
    }

    void removeAllEnemies()
    {
        for (int i = enemyList.Count-1; i >= 0; i--)
        {
            EnemyController enemy = (EnemyController)enemyList[i];
            enemy.playDiedAnimation();
            enemy.destroyEnemyObject();
        }

        // The list is emptied after the loop whatever the per-enemy calls did, so no stale entries
        // remain.
        enemyList.Clear();
    }

    void removeAllPlayers()
    {
        for (int i = playerList.Count-1; i >= 0; i--)
        {
            ((PlayerController)playerList[i]).destroyPlayerObject();
        }

        playerList.Clear();
    }

    void removeAllBosses()
    {
        for (int i = bossList.Count-1; i >= 0; i--)
        {
            BossController enemy = (BossController)bossList[i];
            enemy.playDiedAnimation();
            enemy.destroyEnemyObject();
        }

        bossList.Clear();

        // The boss phase is switched off even when there were no bosses to remove.
        StageManager.instance.getController(stageId).setBossPhase(false);
    }

    /// <summary>
    /// The boss phase ends only when the last boss leaves the list, and an empty list also lets
    /// Update resume the spawn timers.
    /// </summary>
    internal void removeBoss(BossController bossController)
    {
        bossList.Remove(bossController);
        if (bossList.Count == 0)
        {
            StageManager.instance.getController(stageId).setBossPhase(false);
        }
    }

    /// <summary>
    /// Lockon overrides the side entirely and aims the unit vector at the main player's current
    /// position.
    /// </summary>
    Vector2 getForce(int dir, Vector3 pos)
    {
        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Lockon))
        {
            return (getPlayerController().transform.position - pos).normalized;
        }

        switch (dir)
        {
            case 0: return Vector2.up;
            case 1: return Vector2.down;
            case 2: return Vector2.right;
            default: return Vector2.left;
        }
    }


    /// <summary>
    /// count is a float, so the loop runs once for each whole number below it: 2.5 gives 3 enemies,
    /// 0.4 seconds apart. Split enemies use only ordinary prefabs, take the given size, drag and a
    /// random direction, and copy the golden flag; they get no evolution from the player.
    /// </summary>
    public void spawnEnemyBySplit(Vector3 position, float count, float size, bool isGolden)
    {
        StartCoroutine(spawnEnemyBySplitCoroutine(position, count, size, isGolden));
    }

    IEnumerator spawnEnemyBySplitCoroutine(Vector3 position, float count, float size, bool isGolden)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(
                pfEnemy[Random.Range(0, pfEnemy.Length)],
                transform);

            EnemyController controller = go.GetComponent<EnemyController>();
            controller.stageId = stageId;
            controller.goBodyCluster.SetActive(isVisible);
            controller.spawnController = this;
            controller.generateRandomStat();
            controller.changeSize(size);
            controller.addDrag();

            if (isGolden)
            {
                controller.setGolden();
            }

            Transform tr = go.transform;
            tr.position = position;
            tr.rotation = Quaternion.LookRotation(Vector3.forward, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f));
            controller.addForce(
            new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f))
            * controller.germData.speed * Const.SPEED_CORRECTION
            );

            enemyList.Add(controller);

            yield return new WaitForSeconds(1f / count);
        }
    }

    /// <summary>
    /// Returns a point just outside one edge. One coordinate is pushed out past the bound by size,
    /// and the other is drawn along that edge, inset by size. With x from -5 to 5, size 1 and dir
    /// 2, x is -6 and y lies between minY + 1 and maxY - 1.
    /// </summary>
    Vector2 getLocation(int dir, float size)
    {
        Vector2 pos = new Vector2();
        Vector2 extents = colStage.bounds.size * 0.5f;
        Vector2 center = colStage.bounds.center;
        float minX = center.x - extents.x;
        float maxX = center.x + extents.x;
        float maxY = center.y + extents.y;
        float minY = center.y - extents.y;

        switch (dir)
        {
            case 0:
                pos.x = Random.Range(minX + size, maxX - size);
                pos.y = minY - size;
                break;

            case 1:
                pos.x = Random.Range(minX + size, maxX - size);
                pos.y = maxY + size;
                break;

            case 2:
                pos.x = minX - size;
                pos.y = Random.Range(minY + size, maxY - size);
                break;

            default:
                pos.x = maxX + size;
                pos.y = Random.Range(minY + size, maxY - size);
                break;
        }

        return pos;
    }

    public void removeEnemy(EnemyController controller)
    {
        enemyList.Remove(controller);
    }

    /// <summary>
    /// The getters return the list objects themselves, so callers see later changes and any change
    /// they make affects spawning.
    /// </summary>
    public ArrayList getBossList()
    {
        return bossList;
    }

    public ArrayList getEnemyList()
    {
        return enemyList;
    }
}
