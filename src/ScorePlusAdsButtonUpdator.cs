/*
 * Adds a reward label to the ad button. Start shows "+0" with the reward button disabled, and a
 * coroutine polls each second until AdsManager reports a nonzero plus score. It then enables the
 * button and refreshes the label every updateIntervalSec.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScorePlusAdsButtonUpdator : AdsButtonUpdator
{
	[SerializeField]
	private float updateIntervalSec = 60f;

	[SerializeField]
	private Text txtReward;

	[SerializeField]
	private Button btnReward;

	override public void Start()
	{
		base.Start();
		txtReward.text = "+0";
		btnReward.interactable = false;
		StartCoroutine(updateScoreText());
	}


	private IEnumerator updateScoreText()
	{
		while (AdsManager.instance.getPlusScore() == 0)
		{
			yield return new WaitForSeconds(1f);
		}

		btnReward.interactable = true;

		while (true)
		{
			txtReward.text = string.Format("+{0,1:N0}", AdsManager.instance.getPlusScore());
			yield return new WaitForSeconds(updateIntervalSec);
		}
	}
}
