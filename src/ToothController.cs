/*
 * A tooth that turns black and rotten when a player, enemy or boss touches it, and pushes that
 * body away. After MouseController.brushTime it restores itself, staying golden if it was made
 * golden meanwhile. Both changes are reported to the MouseController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToothController : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer srTooth;
    [SerializeField]
    MouseController mouseController;
    [SerializeField]
    Collider2D col;
    
    
    bool isRotten;
    public bool isGolden;
    
    public void initTooth()
    {
        srTooth.color = Color.white;
        isGolden = false;
        isRotten = false;
        // A healthy tooth has a solid collider. Rotting switches it to a trigger so bodies pass
        // through until it is brushed.
        col.isTrigger = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(isRotten)
        {
            return;
        }

        // Trigger contact is handled like a collision, so the push is applied in both modes.
        if(collision.tag == "Player" || collision.tag == "Enemy" || collision.tag == "Boss")
        {
            rotten();
            Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.AddForce((collision.transform.position - transform.position).normalized * mouseController.toothBounce * Const.WALL_BOUNCE_FORCE);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isRotten)
        {
            return;
        }

        if (collision.collider.tag == "Player" || collision.collider.tag == "Enemy" || collision.collider.tag == "Boss")
        {
            rotten();
            Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.AddForce((collision.transform.position - transform.position).normalized * mouseController.toothBounce * Const.WALL_BOUNCE_FORCE);
            }
        }
    }

    public void rotten()
    {
        if(isRotten)
        {
            return;
        }

        srTooth.color = Color.black;
        isRotten = true;
        isGolden = false;
        col.isTrigger = true;

        mouseController.rottenTooth();

        StartCoroutine(brushTeeth());
    }

    IEnumerator brushTeeth()
    {
        yield return new WaitForSeconds(mouseController.brushTime);

        // The golden flag is read before initTooth clears it, so a tooth made golden while rotten
        // comes back golden.
        bool tmpIsGolden = isGolden;
        initTooth();

        if(tmpIsGolden)
        {
            setGoldenTooth();
        }

        mouseController.brushingTeeth();
    }

    public void setGoldenTooth()
    {
        if(isGolden)
        {
            return;
        }

        isGolden = true;

        // A rotten tooth only records the flag and stays black; brushTeeth applies the golden
        // colour later.
        if(!isRotten)
        {
            srTooth.color = AbilityManager.instance.colorGolden;
        }
    }
}
