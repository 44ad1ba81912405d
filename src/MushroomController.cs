/*
 * A mushroom that reacts only to enemies, players and bosses from its own stage. An enemy that
 * touches it dies, the mushroom grows and its item count range widens. The player collecting it
 * spawns items and applies a status chosen from the mushroom's random colour. A boss just destroys
 * it. Both pickups lower the shared mushroom count, and a golden mushroom tints its effect, golden
 * items drop and its status lasts 15 seconds instead of 10.
 */
using UnityEngine;

public class MushroomController : MonoBehaviour
{
    [HideInInspector]
    public int stageId;
    [HideInInspector]
    public Transform tfStage;
    [HideInInspector]
    public SpawnController spawnController;
    [SerializeField]
    private SpriteRenderer[] srMushroom;
    [SerializeField]
    private RandomColorController randomColorController;
    [SerializeField]
    private GameObject pfGetEffect;
    [SerializeField]
    private GameObject[] pfItem;
    [HideInInspector]
    public bool isGolden;
    [SerializeField]
    private int spawnItemMinCount;
    [SerializeField]
    private int spawnItemMaxCount;
    [SerializeField]
    private float spawnItemScore;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            var enemyController = collision.GetComponent<EnemyController>();
            if (stageId == enemyController.stageId)
            {
                enemyController.playDiedAnimation();
                enemyController.destroyEnemyObject();
                // Each eaten enemy adds 0.1 to the x and y scale, so five enemies grow a scale of
                // 1 to 1.5.
                transform.localScale = new Vector3(transform.localScale.x + 0.1f, transform.localScale.y + 0.1f, 1f);
                // When min has reached max, max rises so the range stays non-empty; otherwise a
                // coin flip widens one end. For example, min 3 and max 3 become 3 and 4.
                if(spawnItemMinCount >= spawnItemMaxCount)
                {
                    spawnItemMaxCount ++;
                }
                else if(Random.value < 0.5f)
                {
                    spawnItemMaxCount++;
                }
                else
                {
                    spawnItemMinCount++;
                }
            }
        }
        else if (collision.tag == "Player")
        {
            var playerController = collision.GetComponent<PlayerController>();
            if (stageId == playerController.stageId)
            {
                playGetAnimation();
                // Destroy takes effect at the end of the frame, so the item spawn and status below
                // still run.
                Destroy(gameObject);
                AbilityManager.instance.mushroomCount--;
                // The int overload excludes the maximum, so min 2 and max 5 yield 2 to 4 items.
                spawnController.spawnItems(transform.position, Random.Range(spawnItemMinCount, spawnItemMaxCount), spawnItemScore, pfItem, isGolden);
                setStatus();
            }
        }
        else if(collision.tag == "Boss")
        {
            var bossController = collision.GetComponent<BossController>();
            if(stageId == bossController.stageId)
            {
                playGetAnimation();
                Destroy(gameObject);
                AbilityManager.instance.mushroomCount--;
            }
        }

    }

    private void setStatus()
    {
        int check = 0;
        // Each channel above 0.5 sets one bit: red 1, green 2, blue 4. For example, r 0.8, g 0.2,
        // b 0.9 gives 5, which selects WoodEarMushroom.
        check += (randomColorController.randomColor.r > 0.5f) ? 1 : 0;
        check += (randomColorController.randomColor.g > 0.5f) ? 2 : 0;
        check += (randomColorController.randomColor.b > 0.5f) ? 4 : 0;
        Status status;
        switch(check)
        {
            case 0:
                status = Status.PoisonousMushroom;
                break;
            case 1:
                status = Status.ShiitakeMushroom;
                break;
            case 2:
                status = Status.MatsutakeMushroom;
                break;
            case 3:
                status = Status.OysterMushroom;
                break;
            case 4:
                status = Status.WinterMushroom;
                break;
            case 5:
                status = Status.WoodEarMushroom;
                break;
            case 6:
                status = Status.KoreanGiantMushroom;
                break;
            case 7:
                status = Status.TruffleMushroom;
                break;
            default:
                status = Status.None;
                break;
        }
        StatusManager.instance.getController(stageId).setStatus(status, isGolden ? 15f : 10f);
    }

    private void playGetAnimation()
    {

        // The effect is parented to the stage so it outlives the destroyed mushroom, and it copies
        // the mushroom's current size.
        GameObject effect = Instantiate(pfGetEffect, transform.position, Quaternion.identity, tfStage);
        effect.transform.localScale = transform.localScale;
        if (isGolden)
        {
            var main = effect.GetComponent<ParticleSystem>().main;
            main.startColor = AbilityManager.instance.colorGolden;
        }
        Destroy(effect, 1f);
    }

    public void setGoldenMushroom()
    {
        // The guard keeps repeated calls from retinting.
        if(isGolden)
        {
            return;
        }
        isGolden = true;
        foreach (SpriteRenderer sprite in srMushroom)
        {
            sprite.color = AbilityManager.instance.colorGolden;
        }
    }
}
