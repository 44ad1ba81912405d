using UnityEngine;

/// <summary>
/// An enemy germ of one stage, with random stats within the ranges set on its prefab. It is
/// removed when it leaves its own stage.
/// </summary>
public class EnemyController : MonoBehaviour
{
    [HideInInspector]
    public int stageId;
    [HideInInspector]
    public SpawnController spawnController;
    [SerializeField]
    public GameObject goBodyCluster;
    [SerializeField]
    public GermData germData;
    [SerializeField]
    public bool isSpecial;
    [SerializeField]
    public float score;
    [SerializeField]
    protected Rigidbody2D rbGerm;
    [SerializeField]
    private SpriteRenderer[] srBody;
    [SerializeField]
    private GameObject pfDiedEffect;
    [SerializeField]
    private float minSize;
    [SerializeField]
    private float maxSize;
    [SerializeField]
    private float minSpeed;
    [SerializeField]
    private float maxSpeed;
    [SerializeField]
    private float dragOnPull;

    private bool isGolden;

    public void generateRandomStat()
    {
        germData.speed = Random.Range(minSpeed, maxSpeed);
        changeSize(Random.Range(minSize, maxSize));
    }

    /// <summary>
    /// Each evolution step up to the player's adds half the size and the score again.
    /// </summary>
    public void setRandomEvolution(int playerEvolution)
    {
        int evolution = Random.Range(0, playerEvolution + 1);
        changeSize(germData.size * (1f + evolution * 0.5f));
        score *= 1f + evolution;
    }

    public void changeSize(float size)
    {
        germData.size = size;
        transform.localScale = new Vector3(size * Const.SIZE_CORRECTION, size * Const.SIZE_CORRECTION, 1f);
    }

    public void addForce(Vector2 force)
    {
        rbGerm.AddForce(force);
    }

    public void addDrag()
    {
        rbGerm.drag = dragOnPull;
    }

    public void removeDrag()
    {
        rbGerm.drag = 0f;
    }

    public void look(Vector3 point)
    {
        transform.rotation = Quaternion.LookRotation(Vector3.forward, point - transform.position);
    }

    /// <summary>
    /// As ItemController.setGoldItem: the golden colour and ten times the score, once.
    /// </summary>
    public void setGolden()
    {
        if (isGolden)
        {
            return;
        }
        isGolden = true;
        score *= 10;
        foreach (SpriteRenderer sr in srBody)
        {
            sr.color = AbilityManager.instance.colorGolden;
        }
    }

    public void playDiedAnimation()
    {
        GameObject effect = Instantiate(pfDiedEffect, transform.position, Quaternion.identity, spawnController.transform);
        Destroy(effect, 1f);
    }

    public virtual void destroyEnemyObject()
    {
        spawnController.removeEnemy(this);
        Destroy(gameObject);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Stage" && collision.GetComponent<WallController>().stageId == stageId)
        {
            destroyEnemyObject();
        }
    }
}
