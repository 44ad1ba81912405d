/*
 * Loads an ability's icon sprite from Resources and forwards tooltip requests, with the ability
 * and this icon's RectTransform, to the stage controller chosen by stageId.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityIconUpdator : MonoBehaviour
{
    public int stageId;

    private Ability ability;

    [SerializeField]
    private Image imgIcon;

    [SerializeField]
    private RectTransform rt; 


    public void setIcon(Ability a){
        this.ability = a; 
        this.imgIcon.sprite = Resources.Load<Sprite>(Const.ABILITY_SPRITE_PATH + "/" + AbilityManager.instance.getIcon(this.ability));
    }
    public void showTooltip(){
        StageManager.instance.getController(this.stageId).showTooltip(this.ability , this.rt);
    }
}
