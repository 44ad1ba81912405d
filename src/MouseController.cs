/*
 * With the RottenTooth ability, every 60 seconds it shows all teeth and pauses its timer. Teeth
 * report rotting and brushing, and once the rotten count equals the number of teeth, every tooth
 * explodes into items and the timer resumes.
 */
using UnityEngine;

public class MouseController : MonoBehaviour {

    [SerializeField]
    private int stageId;
    [SerializeField]
    private ToothController[] toothControllerList;
    [SerializeField]
    private SpawnController spawnController;
    [SerializeField]
    private GameObject pfExplosionEffect;
    [SerializeField]
    private GameObject pfItem;
    [SerializeField]
    public float toothBounce;
    [SerializeField]
    public float brushTime;

    private float toothAppearElapsedTime;
    private bool isToothShowing;
    private int rottenToothCount;

    void Update ()
    {
        // The timer advances only while the ability is held and no teeth are showing.
        if(!AbilityManager.instance.getController(stageId).hasAbility(Ability.RottenTooth) || isToothShowing)
        {
            return;
        }
        toothAppearElapsedTime += Time.deltaTime;
        if(toothAppearElapsedTime > 60f)
        {
            toothAppearElapsedTime = 0f;
            isToothShowing = true;
            foreach(ToothController tc in toothControllerList)
            {
                tc.gameObject.SetActive(true);
                tc.initTooth();
            }
        }
	}

    public void brushingTeeth()
    {
        rottenToothCount--;
    }

    public void rottenTooth()
    {
        rottenToothCount++;
        // Brushing lowers the count, so with 3 teeth the explosion needs three more rot reports
        // than brush reports.
        if(rottenToothCount == toothControllerList.Length)
        {
            explosionTooth();
            rottenToothCount = 0;
        }
    }

    private void explosionTooth()
    {
        foreach(ToothController tc in toothControllerList)
        {
            tc.gameObject.SetActive(false);
            var go = Instantiate(pfExplosionEffect, transform);
            go.transform.position = tc.transform.position;
            go.transform.localScale = new Vector3(3f,3f,1f);
            if(tc.isGolden)
            {
                var main = go.GetComponent<ParticleSystem>().main;
                main.startColor = AbilityManager.instance.colorGolden;
            }
            Destroy(go, 2f);
            // The int overload excludes the maximum, giving 10 to 19 items; the float overload
            // gives scores from 30 to 50.
            var spawnItemCount = Random.Range(10, 20);
            var score = Random.Range(30f, 50f);
            spawnController.spawnItems(tc.transform.position, spawnItemCount, score, new GameObject[]{pfItem}, tc.isGolden);
        }
        // The timer was reset when the teeth appeared, so the next showing comes after another 60
        // seconds.
        isToothShowing = false;
    }
}
