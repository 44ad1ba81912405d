/*
 * With the Ovulation ability, every 60 seconds it shows a body cluster, blasts nearby players and
 * enemies outward, and from then on pulls every enemy toward the nucleus each frame. Shield hits
 * from collisions and enemy triggers lower a random count; when it runs out the shield colliders
 * switch off and return after shieldRestoreTime with a new count. An enemy trigger close to the
 * nucleus, or any player trigger, ends the showing: the cluster hides, blasts outward again and
 * clears the enemies' drag, and only the player case drops items.
 */
using System.Collections;
using UnityEngine;

public class OvulationController : MonoBehaviour
{
    [SerializeField]
    private int stageId;
    [SerializeField]
    private GameObject goBodyCluster;
    [SerializeField]
    private Collider2D[] colShields;
    [SerializeField]
    private GameObject goNucleus;
    [SerializeField]
    private SpawnController spawnController;
    [SerializeField]
    private float shieldRestoreTime;
    [SerializeField]
    private int shieldMinCount;
    [SerializeField]
    private int shieldMaxCount;
    [SerializeField]
    private GameObject[] goItems;
    [SerializeField]
    private float baseScore;
    [SerializeField]
    private int itemCount;
    [SerializeField]
    private Animator animator;
    private float ovulationShowingCooldown;
    private bool isShowing;
    private int shieldCount;
    
    void Update ()
    {
        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Ovulation) && !isShowing)
        {
            ovulationShowingCooldown += Time.deltaTime;
            if(ovulationShowingCooldown >= 60f)
            {
                ovulationShowingCooldown = 0f;
                isShowing = true;
                // The int overload excludes shieldMaxCount, so the count runs from min to max − 1.
                shieldCount = Random.Range(shieldMinCount, shieldMaxCount);
                goBodyCluster.SetActive(true);
                explosion();
            }
        }

        if(isShowing)
        {
            var enemyList = spawnController.getEnemyList();
            for(int i = enemyList.Count - 1; i >= 0; i--)
            {
                var enemyController = (EnemyController)enemyList[i];
                enemyController.addDrag();
                // The pull has a unit direction scaled by speed × size, so larger and faster
                // enemies are pulled harder.
                enemyController.addForce((goNucleus.transform.position - enemyController.transform.position).normalized * enemyController.germData.speed * enemyController.germData.size);
                enemyController.look(goNucleus.transform.position);
            }
        }

    }

    private void explosion()
    {
        // Pushes every player and enemy within 100 units directly away from this object's centre.
        var colList = Physics2D.OverlapCircleAll(transform.position, 100f);
        foreach(Collider2D col in colList)
        {
            if (col.tag == "Player")
            {
                col.GetComponent<PlayerController>().addForce((col.transform.position - transform.position).normalized * Const.OVULATION_REGIST_FORCE);
            }
            else if(col.tag == "Enemy")
            {
                col.GetComponent<EnemyController>().addForce((col.transform.position - transform.position).normalized * Const.OVULATION_REGIST_FORCE);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Any collision is pushed back and uses up one shield hit.
        collision.rigidbody.AddForce((collision.transform.position - transform.position).normalized * Const.OVULATION_REGIST_FORCE);
        shieldCount--;
        shieldCheck();
    }

    private void shieldCheck()
    {
        if(shieldCount <= 0)
        {
            foreach(Collider2D col in colShields)
            {
                col.enabled = false;
            }
            StartCoroutine(restoreShield());
        }
    }

    private IEnumerator restoreShield()
    {
        yield return new WaitForSeconds(shieldRestoreTime);
        // After the delay, a fresh random count is drawn and the shields come back on.
        shieldCount = Random.Range(shieldMinCount, shieldMaxCount);
        foreach (Collider2D col in colShields)
        {
            col.enabled = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Enemy")
        {
            collision.attachedRigidbody.AddForce((collision.transform.position - transform.position).normalized * Const.OVULATION_REGIST_FORCE);
            // Enemy triggers also use up shield hits, along with being pushed away.
            shieldCount--;
            shieldCheck();

            var dist = (Vector2)(collision.transform.position - goNucleus.transform.position);
            // The Vector2 cast drops z, and a squared distance of 40 means about 6.3 units from
            // the nucleus.
            if (dist.sqrMagnitude <= 40f)
            {
                fertilization(false);
            }
        }
        else if(collision.tag == "Player")
        {
            // A player triggers fertilization wherever it touches, with no distance check.
            fertilization(true);
        }
    }

    private void fertilization(bool isPlayer)
    {
        animator.SetTrigger("hide");
        explosion();
        isShowing = false;
        goBodyCluster.SetActive(false);
        if(isPlayer)
        {
            spawnController.spawnItems(transform.position, itemCount, baseScore, goItems, false);
        }
        var enemyList = spawnController.getEnemyList();
        // This clears the drag added to every enemy during the pull.
        for(int i = enemyList.Count - 1; i >= 0; i--)
        {
            var enemyController = (EnemyController)enemyList[i];
            enemyController.removeDrag();
        }
        
    }
}
