/*
 * Picks random statuses for stages, maps each status to localization keys for its title and
 * explanation, and keeps the StatusController of each stage. The random pool is a fixed list built
 * in the constructor. The key maps also cover Arousal and the mushroom statuses, which can be
 * shown but are never drawn by getRandomStatus. Text is fetched through LanguageManager only when
 * asked for.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class StatusManager : MonoBehaviour {
    [SerializeField]
    private float defaultStatusDuration;

    private static StatusManager mInstance;
    public static StatusManager instance {
        get { return mInstance; }
    }
    
    /// <summary>
    /// Holds the draw pool; its order does not matter because draws are uniform, but any status
    /// left out here can never be drawn.
    /// </summary>
    private ArrayList statusList = new ArrayList();

    private Dictionary<int, StatusController> controllerMap = new Dictionary<int, StatusController>();
    private Dictionary<Status, string> statusTitleMap = new Dictionary<Status, string>();
    private Dictionary<Status, string> statusExpMap = new Dictionary<Status, string>();

    private StatusManager() {
        mInstance = this;

        statusList.Add(Status.Giantization);
        statusList.Add(Status.Haste);
        statusList.Add(Status.Acumen);
        statusList.Add(Status.Glutton);
        statusList.Add(Status.Angel);
        statusList.Add(Status.Smallization);
        statusList.Add(Status.Web);
        statusList.Add(Status.Paralysis);
        statusList.Add(Status.Drunkenness);
        statusList.Add(Status.Anorexia);
        statusList.Add(Status.Devil);

        // Fills the key maps once per instance; calling loadResource again would throw, because
        // Dictionary.Add rejects duplicate keys.
        loadResource();
    }

    public void loadResource() {
        statusTitleMap.Add(Status.Giantization, "ID_ST_GINT");
        statusTitleMap.Add(Status.Haste, "ID_ST_HASTE");
        statusTitleMap.Add(Status.Acumen, "ID_ST_ACUMEN");
        statusTitleMap.Add(Status.Glutton, "ID_ST_GLUE");
        statusTitleMap.Add(Status.Angel, "ID_ST_ANGEL");
        statusTitleMap.Add(Status.Smallization, "ID_ST_SMALL");
        statusTitleMap.Add(Status.Web, "ID_ST_WEB");
        statusTitleMap.Add(Status.Paralysis, "ID_ST_PARAL");
        statusTitleMap.Add(Status.Drunkenness, "ID_ST_DRUNK");
        statusTitleMap.Add(Status.Anorexia, "ID_ST_ANOREX");
        statusTitleMap.Add(Status.Devil, "ID_ST_DEVIL");
        statusTitleMap.Add(Status.Arousal, "ID_ST_AROUS");

        statusTitleMap.Add(Status.PoisonousMushroom, "ID_ST_POISON");
        statusTitleMap.Add(Status.ShiitakeMushroom, "ID_ST_SHII");
        statusTitleMap.Add(Status.MatsutakeMushroom, "ID_ST_MATSU");
        statusTitleMap.Add(Status.OysterMushroom, "ID_ST_OYSTER");
        statusTitleMap.Add(Status.WinterMushroom, "ID_ST_WINTER");
        statusTitleMap.Add(Status.WoodEarMushroom, "ID_ST_WOOD");
        statusTitleMap.Add(Status.KoreanGiantMushroom, "ID_ST_KOREAN");
        statusTitleMap.Add(Status.TruffleMushroom, "ID_ST_TRUF");

        statusExpMap.Add(Status.Giantization, "ID_ST_GINT_EXP");
        statusExpMap.Add(Status.Haste, "ID_ST_HASTE_EXP");
        statusExpMap.Add(Status.Acumen, "ID_ST_ACUMEN_EXP");
        statusExpMap.Add(Status.Glutton, "ID_ST_GLUE_EXP");
        statusExpMap.Add(Status.Angel, "ID_ST_ANGEL_EXP");
        statusExpMap.Add(Status.Smallization, "ID_ST_SMALL_EXP");
        statusExpMap.Add(Status.Web, "ID_ST_WEB_EXP");
        statusExpMap.Add(Status.Paralysis, "ID_ST_PARAL_EXP");
        statusExpMap.Add(Status.Drunkenness, "ID_ST_DRUNK_EXP");
        statusExpMap.Add(Status.Anorexia, "ID_ST_ANOREX_EXP");
        statusExpMap.Add(Status.Devil, "ID_ST_DEVIL_EXP");
        statusExpMap.Add(Status.Arousal, "ID_ST_AROUS_EXP");

        statusExpMap.Add(Status.PoisonousMushroom, "ID_ST_POISON_EXP");
        statusExpMap.Add(Status.ShiitakeMushroom, "ID_ST_SHII_EXP");
        statusExpMap.Add(Status.MatsutakeMushroom, "ID_ST_MATSU_EXP");
        statusExpMap.Add(Status.OysterMushroom, "ID_ST_OYSTER_EXP");
        statusExpMap.Add(Status.WinterMushroom, "ID_ST_WINTER_EXP");
        statusExpMap.Add(Status.WoodEarMushroom, "ID_ST_WOOD_EXP");
        statusExpMap.Add(Status.KoreanGiantMushroom, "ID_ST_KOREAN_EXP");
        statusExpMap.Add(Status.TruffleMushroom, "ID_ST_TRUF_EXP");
    }

    /// <summary>
    /// Draws uniformly from the pool: Random.Range with int bounds excludes the upper bound, so
    /// indices run from 0 to Count-1. With the Fortunate ability, a non-buff draw is redrawn once
    /// and the second result is kept even if it is not a buff. Five of the eleven pooled statuses
    /// are buffs.
    /// </summary>
    public Status getRandomStatus(int stageId)
    {
        Status ret = (Status)statusList[Random.Range(0, statusList.Count)];
        if(AbilityManager.instance.getController(stageId).hasAbility(Ability.Fortunate) && !isBuff(ret))
        {
            ret = (Status)statusList[Random.Range(0, statusList.Count)];
        }
        return ret;
    }

    /// <summary>
    /// Arousal counts as a buff here even though the pool never yields it.
    /// </summary>
    public bool isBuff(Status s) {
        if (s == Status.Giantization || s == Status.Haste || s == Status.Acumen || s == Status.Glutton || s == Status.Angel || s == Status.Arousal)
            return true;
        return false;
    }

    /// <summary>
    /// Statuses without a title key give an empty string instead of a lookup.
    /// </summary>
    public string getTitle(Status s) {
        if (statusTitleMap.ContainsKey(s)) {
            return LanguageManager.instance.getText(statusTitleMap[s]);
        }
        return "";
    }

    public string getExplanation(Status s) {
        if (statusExpMap.ContainsKey(s)) {
            return LanguageManager.instance.getText(statusExpMap[s]);
        }
        return "";
    }

    /// <summary>
    /// Every status lasts defaultStatusDuration; the argument is not read.
    /// </summary>
    public float getDuration(Status s) {
        return defaultStatusDuration;
    }

    /// <summary>
    /// Throws on a second registration for the same stageId, since it uses Dictionary.Add.
    /// </summary>
    public void setController(int stageId, StatusController c) {
        controllerMap.Add(stageId, c);
    }

    /// <summary>
    /// Returns null for an unregistered stage. Callers such as ScoreManager.getMagnification call
    /// methods on the result directly.
    /// </summary>
    public StatusController getController(int stageId) {
        if (controllerMap.ContainsKey(stageId)) {
            return controllerMap[stageId];
        }
        return null;
    }

    /// <summary>
    /// Resets only the stages that have registered a controller.
    /// </summary>
    public void resetAllStatus() {
        foreach (int stageId in controllerMap.Keys) {
            controllerMap[stageId].resetStatus();
        }
    }
}
