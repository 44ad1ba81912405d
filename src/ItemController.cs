/*
 * A collectible item that destroys itself after disappearTime or when it leaves its own stage's
 * trigger area. Its size follows the log of its score, and turning it gold multiplies the score by
 * ten, tints its sprites and colours its pickup particles.
 */
using UnityEngine;

public class ItemController : MonoBehaviour
{
    [SerializeField]
    public ItemType type;
    [HideInInspector]
    public int stageId;
    [SerializeField]
    public float score;
    [SerializeField]
    public GameObject pfGetEffect;
    [HideInInspector]
    public SpawnController spawnController;
    [SerializeField]
    private SpriteRenderer[] updatableSpriteRendererList;
    [SerializeField]
    private Rigidbody2D rbGerm;
    [SerializeField]
    private float disappearTime;

    private bool isGoldItem;
    private Color appliedColor;
    private void Awake()
    {
        Destroy(gameObject, disappearTime);
    }

    public void setScore(float score)
    {
        this.score = score;
        Debug.Log("score = " + score);
        // Scale follows log10 of the score: a score of 100 gives 2 × ITEM_SIZE_CORRECTION on both
        // axes.
        transform.localScale = new Vector3(Mathf.Log10(score) * Const.ITEM_SIZE_CORRECTION,
            Mathf.Log10(score) * Const.ITEM_SIZE_CORRECTION, 1f);
    }

    public void playGetAnimation()
    {
        GameObject effect = Instantiate(pfGetEffect, transform.position, Quaternion.identity, spawnController.transform);
        effect.transform.localScale = transform.localScale;
        // Only gold items recolour the particles; others keep the prefab's colour.
        if(isGoldItem)
        {
            var main = effect.GetComponent<ParticleSystem>().main;
            main.startColor = appliedColor;
        }
        Destroy(effect, 1f);
    }

    public void addForce(Vector2 force)
    {
        rbGerm.AddForce(force);
    }

    private void applyColor(Color color)
    {
        if (updatableSpriteRendererList != null)
        {
            foreach (SpriteRenderer sprite in updatableSpriteRendererList)
            {
                sprite.color = color;
            }
        }
        this.appliedColor = color;
    }

    public void setGoldItem()
    {
        // The guard stops the score from being multiplied by ten more than once.
        if(isGoldItem)
        {
            return;
        }
        isGoldItem = true;
        // A later setScore call overwrites this multiplied score.
        score = score * 10;
        applyColor(AbilityManager.instance.colorGolden);
    }

    public float getAdditionalDuration()
    {
        if(type != ItemType.ArousalPotion)
        {
            return 0f;
        }
        // Only arousal potions add duration: 45 when gold, 30 otherwise.
        return isGoldItem? 45 : 30;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving the area of its own stage removes the item, and a collider tagged Stage must
        // carry a WallController.
        if(collision.tag == "Stage")
        {
            var colStageId = collision.GetComponent<WallController>().stageId;
            if(stageId == colStageId)
            {
                Destroy(gameObject);
            }
        }
    }
}
