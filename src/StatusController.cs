/*
 * Holds a stage's current timed status and shows its title, explanation and remaining time. Each
 * frame it counts the slider down until the status returns to None. Every status change goes to
 * the registered StatusObservers with this stageId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatusController : MonoBehaviour
{
    [SerializeField]
    int stageId;

    [SerializeField]
    Status status;

    [SerializeField]
    Text statusTitleText;
    [SerializeField]
    Text statusExpText;
    ArrayList observerList = new ArrayList();

    [SerializeField]
    Slider statusTimer;
    [SerializeField]
    GameObject statusPanel;

    void Start()
    {
        status = Status.None;
        StatusManager.instance.setController(stageId, this);
    }

    public void setStatus(Status s)
    {
        setStatus(s, getDuration(s));
    }

    public void resetStatus()
    {
        setStatus(Status.None, 0f);
    }

    public void setStatus(Status s, float duration)
    {
        status = s;
        statusTitleText.text = StatusManager.instance.getTitle(s);
        statusExpText.text = "(" + StatusManager.instance.getExplanation(s) + ")";
        // The slider holds the remaining seconds, and Update subtracts frame time from it
        // directly.
        statusTimer.value = statusTimer.maxValue = duration;
        statusPanel.SetActive(s != Status.None);
        notifyStatusChanged();
    }

    public float getDuration(Status s)
    {
        float duration = StatusManager.instance.getDuration(s);

        // Buffer adds 15 seconds to buffs, and Resistance takes 15 seconds off every other status.
        // A 30-second debuff with Resistance therefore lasts 15 seconds.
        if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Buffer) && StatusManager.instance.isBuff(s))
        {
            duration += 15f;
        }
        else if (AbilityManager.instance.getController(stageId).hasAbility(Ability.Resistance) && !StatusManager.instance.isBuff(s))
        {
            duration -= 15f;
        }

        return duration;
    }

    private void notifyStatusChanged()
    {
        for (int i = observerList.Count - 1; i >= 0; i--)
        {
            ((StatusObserver)observerList[i]).onStatusChanged(stageId, status);
        }
    }

    private void Update()
    {
        if(status == Status.None)
        {
            return;
        }

        statusTimer.value -= Time.deltaTime;

        // When the time runs out, the status returns to None, which hides the panel and notifies
        // the observers.
        if(statusTimer.value <= 0f)
        {
            setStatus(Status.None);
        }
    }

    public Status getCurrentStatus()
    {
        return status;
    }

    public void addObserver(StatusObserver ob)
    {
        observerList.Add(ob);
    }

    public void removeObserver(StatusObserver ob)
    {
        observerList.Remove(ob);
    }
}
