using UnityEngine;

/// <summary>
/// A boss grows with its stage's boss level. Beaten, it splits into enemies and leaves the boss
/// list, which ends the boss phase when it was the last.
/// </summary>
public class BossController : EnemyController
{
    [SerializeField]
    private float baseHealth;
    [SerializeField]
    private float healthPerLevel;
    [SerializeField]
    private float baseSize;
    [SerializeField]
    private float sizePerLevel;
    [SerializeField]
    private int splitCount;
    [SerializeField]
    private float splitSize;

    private float health;

    public void updateStatus()
    {
        int level = spawnController.getBossLevel();
        health = baseHealth + healthPerLevel * level;
        changeSize(baseSize + sizePerLevel * level);
    }

    /// <summary>
    /// Returns the damage taken. A boss already beaten takes none.
    /// </summary>
    public float onHit(float attack)
    {
        if (health <= 0f)
        {
            return 0f;
        }

        health -= attack;
        if (health <= 0f)
        {
            int level = spawnController.getBossLevel();
            spawnController.spawnEnemyBySplit(transform.position, splitCount + level, splitSize + 0.1f * level, false);
            playDiedAnimation();
            destroyEnemyObject();
        }
        return attack;
    }

    public override void destroyEnemyObject()
    {
        spawnController.removeBoss(this);
        Destroy(gameObject);
    }
}
