/*
 * Displays the total score and any extra magnification. It registers with ScoreManager in Awake
 * and draws both values at once, so the texts are filled before the first change notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreTextUpdator : MonoBehaviour, ScoreObserever{

	[SerializeField]
	private Text txtTotalScore;
	[SerializeField]
	private Text txtMagnification;

void Awake() {	
	ScoreManager.instance.addObserver(this);
	onScoreChanged(ScoreManager.instance.getScore());
	onMagnificationChanged();
}

public void onScoreChanged(float score) {	
		txtTotalScore.text = string.Format("{0,1:N0}", score);

}
public void onSpsChanged(int stage, float sps) {
	
}

	public void onMagnificationChanged()
	{
		float magnification = ScoreManager.instance.getAdditionalMagnificationForDisplay();

		// A zero magnification clears the label; otherwise 0.25 is shown as "(+25%)".
		if (magnification == 0)
		{
			txtMagnification.text = "";
			return;
		}

		txtMagnification.text = string.Format("(+{0,1:N0}%)", magnification * 100);
	}
}
