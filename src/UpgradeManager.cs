/*
 * Holds the score and eat-count tables that gate level upgrades and evolutions, reached through a
 * static instance. Costs are table entries scaled by a stage magnification, levels past the
 * upgrade table grow geometrically from its last entry, and Const.TEST makes every cost zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour 
{
  
	public const int INVALID = -1;
	public const int IDX_SIZE = 0;
	public const int IDX_SPEED = 1;
	public const int IDX_ATTACK = 2;
	public const int IDX_SCORE = 3;

	[SerializeField]
	private float [] upgradeScoreTableForLevel;
	[SerializeField]
	private float [] evolutionScoreTable;
	[SerializeField]
	private int [] evolutionEatCountTable;
	[SerializeField]
	private float upgradeScoreRatioAfterMaxLevel;

	private static UpgradeManager mInstance;     
	public static UpgradeManager instance{
		get {
			return mInstance;    
		}
	}
	/// <summary>
	/// The constructor sets mInstance, so instance stays null until a component is created and then
	/// refers to the most recently created one.
	/// </summary>
	private UpgradeManager () {		
		mInstance = this;       
	}

	public int getMaxUpgrade(){
		return upgradeScoreTableForLevel.Length;
	}
	public int getMaxEvolution(){
		return evolutionScoreTable.Length;
	}
	public bool isEvolutionable(int evolution) {
		return evolution < evolutionScoreTable.Length;
	}
	public bool isUpgradable(int currentLevel) {
		return currentLevel < upgradeScoreTableForLevel.Length;	
	}

    public float getNeedScoreForUpgrade(int currentLevel, int currentEvolution, float stageMagnification){
		if (Const.TEST)
			return 0;
		if (currentLevel >= getMaxUpgrade()) {		
			// Past the table, the last entry is multiplied by the ratio once per extra level: with
			// five entries, level 5 pays table[4]×ratio and level 6 pays table[4]×ratio².
			float maxLevelScore = upgradeScoreTableForLevel[getMaxUpgrade() - 1] * stageMagnification;
			return maxLevelScore *  Mathf.Pow(upgradeScoreRatioAfterMaxLevel, currentLevel - getMaxUpgrade() + 1);
		}
        return upgradeScoreTableForLevel[currentLevel] * stageMagnification;
    }
    public float getNeedScoreForEvolution(int currentEvolution, float stageMagnification)
    {
		if (Const.TEST)
			return 0;
		// At the final evolution there is no next cost, so INVALID (-1) is returned instead of a
		// table entry.
		if (currentEvolution == getMaxEvolution()) {		
			return INVALID;		
		}
		return evolutionScoreTable[currentEvolution] * stageMagnification;
    }
    public int getNeedEatCountForEvolution(int currentEvolution)
    {
		if (Const.TEST)
			return 0;
		if (currentEvolution == getMaxEvolution()) {		
			return INVALID;		
		}
        return evolutionEatCountTable[currentEvolution];
    }

 	/// <summary>
 	/// Evolutions 1 to 4 map to localized prefixes; any other value yields an empty string.
 	/// </summary>
 	public string getEvolutionModifier(int evolution) {
		switch(evolution) {
			case 1:
				return LanguageManager.instance.getText("ID_SUPER");
			case 2:
				return LanguageManager.instance.getText("ID_IMMUNE");
			case 3:
				return LanguageManager.instance.getText("ID_MUTATION");
			case 4:
				return LanguageManager.instance.getText("ID_MASTER");
		}			
		return "";
	}
}
