/*
 * Shows the per-second score for one stage by listening to ScoreManager and ignoring sps updates
 * for other stage ids. Awake writes "+0.0/s" as the starting text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpsTextUpdator : MonoBehaviour , ScoreObserever{
    [SerializeField]
    private StageController stageController;
    [SerializeField]
    private Text text;
    private void Awake(){
        ScoreManager.instance.addObserver(this);
        this.onSpsChanged(stageController.stageId , 0f);
    }

    public void onScoreChanged(float score){
       
    } 
    public void onSpsChanged(int stage ,float sps ){
        if (this.stageController.stageId != stage)
            return; 
        text.text = string.Format("+{0,1:N1}/s", sps);
    }

	public void onMagnificationChanged()
	{
		
	}

}
