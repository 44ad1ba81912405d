/*
 * Shows this review prompt panel only while the stored evaluation flag is unset. Both closing
 * paths set that flag, and going to the store page first adds 600 reward time to both the speed
 * and score ad categories.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvauluationPanelControllere : MonoBehaviour
{
    public void show()
    {
        if(!DBManager.instance.isEvaluationCompleted())
        {
            gameObject.SetActive(true);
        }
    }

    public void dismiss()
    {
        DBManager.instance.setEvaluationComplete();
        gameObject.SetActive(false);
    }

    public void goToEvaluationPage()
    {
        AdsManager.instance.addRewardTime(AdsCategory.SPEED, 600f);
        AdsManager.instance.addRewardTime(AdsCategory.SCORE, 600f);
        Application.OpenURL("market://details?id=com.welraria.nemo");
        dismiss();
    }
}
