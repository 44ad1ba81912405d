using System.Collections;
using UnityEngine;

/// <summary>
/// Holds one stage's abilities and shows each in the stage's icons; icons without an ability are
/// hidden. The list is the one AbilityManager keeps for the stage, so both see every addition.
/// </summary>
public class AbilityController : MonoBehaviour {
    [SerializeField]
    private int stageId;
    [SerializeField]
    private AbilityIconUpdator[] abilityIcons;

    private ArrayList abilityList = new ArrayList();

    /// <summary>
    /// Registers before AbilityManager finishes loading, so that it hands over the saved list.
    /// </summary>
    void Awake() {
        AbilityManager.instance.setController(stageId, this);
        updateIcons();
    }

    public bool hasAbility(Ability a) {
        return abilityList.Contains(a);
    }

    public void addAbility(Ability a) {
        if (!hasAbility(a)) {
            abilityList.Add(a);
        }
        updateIcons();
    }

    public void setInitialAbilityFromDB(ArrayList list) {
        abilityList = list;
        updateIcons();
    }

    public ArrayList getAbilityList() {
        return abilityList;
    }

    private void updateIcons() {
        for (int i = 0; i < abilityIcons.Length; i++) {
            abilityIcons[i].gameObject.SetActive(i < abilityList.Count);
            if (i < abilityList.Count) {
                abilityIcons[i].setIcon((Ability)abilityList[i]);
            }
        }
    }
}
