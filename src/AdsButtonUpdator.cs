/*
 * Keeps an ad reward button in sync with AdsManager for one category. It registers as an observer
 * in Start and polls the remaining reward time and cooldown in Update. Cooldown and running-state
 * callbacks toggle the button and slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsButtonUpdator : MonoBehaviour, AdsObserver
{
	[SerializeField]
	private AdsCategory targetCategory;

	[SerializeField]
	private Text txtTime;

	[SerializeField]
	private Button btn;

	[SerializeField]
	private Slider sliderCooldown;



	virtual public void Start()
	{
		AdsManager.instance.addObserver(this);
	}

	public void Update()
	{
		if (AdsManager.instance == null)
		{
			return;
		}

		if (txtTime != null)
		{
			int duration = (int)AdsManager.instance.getRewardDuration(this.targetCategory);

			// Durations of an hour or more show as H:MM:SS, so 3725 becomes 1:02:05; shorter ones
			// show as MM:SS.
			if (duration >= 3600)
			{
				txtTime.text = string.Format("{0,1:0}:{1,2:00}:{2,2:00}", (duration / 3600), (duration % 3600) / 60, (duration % 60));
			}
			else
			{
				txtTime.text = string.Format("{0,2:00}:{1,2:00}", duration / 60, duration % 60);
			}
		}

		// The slider follows the cooldown only while the button is disabled, a state set by
		// onRewardCooldownStateChanged.
		if (btn.interactable == false && sliderCooldown != null)
		{
			sliderCooldown.value = AdsManager.instance.getAdsCooldown(this.targetCategory);
		}
	}

	public void onRewardCooldownStateChanged(AdsCategory category, bool isCoolDown)
	{
		Debug.Log("onRewardCooldownStateChanged " + targetCategory + ", category = " + category + ", isCoolDown = " + isCoolDown + ", AdsManager.instance.getAdsCooldown(targetCategory = " + AdsManager.instance.getAdsCooldown(targetCategory));
		if (targetCategory==category)
		{
			btn.interactable = !isCoolDown;
			if (sliderCooldown != null)
			{
				sliderCooldown.gameObject.SetActive(isCoolDown);
			}

			// Cooldown On
			if (isCoolDown && sliderCooldown != null)
			{
				// maxValue is set to the cooldown read at this moment so the slider starts full,
				// and later Update readings are shown against it.
				sliderCooldown.maxValue = sliderCooldown.value = AdsManager.instance.getAdsCooldown(targetCategory);
			}
		}
	}

	public void onRewardRunningStateChanged(AdsCategory category, bool isRunning)
	{
		if (targetCategory == category && txtTime != null)
		{
			txtTime.text = "00:00";
		}
	}
}
