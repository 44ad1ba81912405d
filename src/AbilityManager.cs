/*
 * Keeps the ability catalogue for every stage and hands abilities to each stage's
 * AbilityController. The constructor fills fixed tables: three tiers of drawable abilities, one
 * unique ability per stage id, and per-ability localization keys and icon names. On Awake a
 * coroutine waits for DBManager, then loads each stage's saved ability list into abilityListMap
 * and passes it to any controller already registered through setController. Afterwards
 * addRandomAbility draws an ability for a stage, either from a tier or as the stage's unique one,
 * and forwards it to that stage's controller. The text and icon getters turn an Ability into
 * display strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityManager : MonoBehaviour {

	/// <summary>
	/// Assets assigned in the inspector and grouped by ability under headers. This class only holds
	/// them, for other scripts that reach them through instance.
	/// </summary>
	[SerializeField]
	[Header("Alchemist data")]
	public GameObject pfAlchemistMissile;

	[SerializeField]
	public Color colorGolden;

	[SerializeField]
	[Header("ArousalPotion data")]
	public GameObject pfArousalPotion;

	[SerializeField]
	[Header("Anthrax data")]
	public GameObject pfAnthraxGas;

	[SerializeField]
	public Color colorAnthrax;

	[SerializeField]
	public Sprite sickEyes;

	[SerializeField]
	[Header("GlucoseSpray data")]
	public GameObject pfGlucose;

	[SerializeField]
	[Header("CommaBacillus data")]
	public Color colorCommaBacillus;

	[SerializeField]
	public GameObject pfCommaBacillusItem;

	[SerializeField]
	[Header("Mushroom data")]
	public GameObject pfSpore;

	[SerializeField]
	public GameObject pfMushroom;

	/// <summary>
	/// Public counter hidden from the inspector. Nothing in this class changes it after its initial
	/// 0.
	/// </summary>
	[HideInInspector]
	public int mushroomCount = 0;

	[SerializeField]
	[Header("Penicillin data")]
	public GameObject pfPenicillin;

	[SerializeField]
	public GameObject pfPenicillinItem;

	/// <summary>
	/// Becomes true only at the end of loadAbilityList. Callers poll isReady so they do not read
	/// abilityListMap before every stage's list is in it.
	/// </summary>
	private bool isLoadingCompleted = false;

	/// <summary>
	/// Assigned in the constructor rather than in Awake. Until an AbilityManager is constructed,
	/// instance returns null.
	/// </summary>
	private static AbilityManager mInstance = null;

	public static AbilityManager instance {
		get {
			return mInstance;
		}
	}

	private void Awake() {
		// The coroutine runs synchronously up to its first yield. If DBManager is already ready,
		// loading finishes inside Awake; otherwise isReady turns true on a later frame.
		StartCoroutine(loadAbilityList());
	}

	private IEnumerator loadAbilityList() {
		// Polls every 0.1 seconds until the database reports ready.
		while(!DBManager.instance.isReady()) {
			yield return new WaitForSeconds(0.1f);
		}

		// Stage ids are one-based and run up to and including maxStage, matching the keys of
		// specialAbilityMap.
		for(int i=1;i<=StageManager.instance.maxStage;i++) {
			ArrayList abilityList = DBManager.instance.getAbilityList(i);
			// A stage with nothing saved gets an empty list, so every stage from 1 to maxStage
			// ends up with an entry.
			if(abilityList == null) {
				abilityList = new ArrayList();
			}
			// Dictionary.Add throws if the key already exists. addRandomAbility must therefore not
			// create a stage's entry before this loop reaches that stage.
			abilityListMap.Add(i, abilityList);

			// Only controllers registered before this point receive the loaded list. setController
			// passes nothing on, so a controller registered later gets no initial abilities from
			// this class.
			if(controllerMap.ContainsKey(i)) {
				controllerMap[i].setInitialAbilityFromDB(abilityList);
			}
		}
		isLoadingCompleted = true;
	}

	public bool isReady() {
		return isLoadingCompleted;
	}

	/// <summary>
	/// Index 0 is null so that tiers 1 to 3 index directly. The array length of 4 doubles as the
	/// evolution value that means "unique ability" in addRandomAbility, and as the loop bound in
	/// getAbilityLevel.
	/// </summary>
	private ArrayList[] evoAbilityList = {null, new ArrayList(), new ArrayList(), new ArrayList()};
	/// <summary>
	/// Stage id to that stage's controller, filled only by setController.
	/// </summary>
	private Dictionary<int, AbilityController> controllerMap = new Dictionary<int, AbilityController>();
	private Dictionary<int, Ability> specialAbilityMap = new Dictionary<int, Ability>();
	/// <summary>
	/// Title and explanation keys are passed to LanguageManager.getText; the icon names are
	/// returned by getIcon. Matrix has entries in all three maps but belongs to no tier and no
	/// stage, so getAbilityLevel returns 0 for it and getSubInformation adds no suffix.
	/// </summary>
	private Dictionary<Ability, string> abilityTitleMap = new Dictionary<Ability, string>();
	private Dictionary<Ability, string> abilityExpMap = new Dictionary<Ability, string>();
	private Dictionary<Ability, string> abilityIconMap = new Dictionary<Ability, string>();

	/// <summary>
	/// Stage id to the abilities that stage holds as loaded from the database. addRandomAbility
	/// uses it as the set to exclude from a draw.
	/// </summary>
	private Dictionary<int, ArrayList> abilityListMap = new Dictionary<int, ArrayList>();

	private AbilityManager() {
		mInstance = this;

		//level1
		evoAbilityList[1].Add(Ability.Rider);
		evoAbilityList[1].Add(Ability.Gembler);
		evoAbilityList[1].Add(Ability.Berserker);
		evoAbilityList[1].Add(Ability.Bodybuilder);
		evoAbilityList[1].Add(Ability.Collector);
		evoAbilityList[1].Add(Ability.Lockon);
		evoAbilityList[1].Add(Ability.Frozen);
		evoAbilityList[1].Add(Ability.Buffer);
		evoAbilityList[1].Add(Ability.Resistance);
		evoAbilityList[1].Add(Ability.Hunter);
		evoAbilityList[1].Add(Ability.CopperSpoon);
		evoAbilityList[1].Add(Ability.Lasso);
		evoAbilityList[1].Add(Ability.Dominant);
		//level2
		evoAbilityList[2].Add(Ability.Magnetism);
		evoAbilityList[2].Add(Ability.Bomberman);
		evoAbilityList[2].Add(Ability.Ghost);
		evoAbilityList[2].Add(Ability.SilverSpoon);
		evoAbilityList[2].Add(Ability.Agro);
		evoAbilityList[2].Add(Ability.Fortunate);
		evoAbilityList[2].Add(Ability.Nemesis);
		evoAbilityList[2].Add(Ability.Advertiser);
		evoAbilityList[2].Add(Ability.Swoop);
		evoAbilityList[2].Add(Ability.Radar);
		evoAbilityList[2].Add(Ability.GroupHunting);
		evoAbilityList[2].Add(Ability.Negotiator);
		//level3
		evoAbilityList[3].Add(Ability.Doppelganger);
		evoAbilityList[3].Add(Ability.TopPredator);
		evoAbilityList[3].Add(Ability.MagicChance);
		evoAbilityList[3].Add(Ability.GoldSpoon);
		evoAbilityList[3].Add(Ability.Alchemist);
		evoAbilityList[3].Add(Ability.Combo);
		evoAbilityList[3].Add(Ability.Sale);

		// One unique ability for each stage id from 1 to 10. getUniqueAbility returns None for any
		// other id.
		specialAbilityMap.Add(1, Ability.CellDivision);
		specialAbilityMap.Add(2, Ability.ArousalPotion);
		specialAbilityMap.Add(3, Ability.Anthrax);
		specialAbilityMap.Add(4, Ability.GlucoseSpray);
		specialAbilityMap.Add(5, Ability.CommaBacillus);
		specialAbilityMap.Add(6, Ability.RottenTooth);
		specialAbilityMap.Add(7, Ability.Fermentation);
		specialAbilityMap.Add(8, Ability.Spore);
		specialAbilityMap.Add(9, Ability.Penicillin);
		specialAbilityMap.Add(10, Ability.Ovulation);

		// Each map is filled once here. Calling loadResource again would throw on the first
		// duplicate key, because Dictionary.Add rejects existing keys.
		loadResource();
		loadIcon();
	}

	public void loadResource() {
		abilityTitleMap.Add(Ability.Rider, "ID_AV_RIDER");
		abilityTitleMap.Add(Ability.Gembler, "ID_AV_GEMB");
		abilityTitleMap.Add(Ability.Berserker, "ID_AV_BERS");
		abilityTitleMap.Add(Ability.Bodybuilder, "ID_AV_BODY");
		abilityTitleMap.Add(Ability.Collector, "ID_AV_COLL");
		abilityTitleMap.Add(Ability.Lockon, "ID_AV_LOCK");
		abilityTitleMap.Add(Ability.Frozen, "ID_AV_FROZ");
		abilityTitleMap.Add(Ability.Buffer, "ID_AV_BUFF");
		abilityTitleMap.Add(Ability.Resistance, "ID_AV_REGI");
		abilityTitleMap.Add(Ability.Hunter, "ID_AV_HUNT");
		abilityTitleMap.Add(Ability.CopperSpoon, "ID_AV_CSPOON");
		abilityTitleMap.Add(Ability.Lasso, "ID_AV_LASSO");
		abilityTitleMap.Add(Ability.Dominant, "ID_AV_DOMI");
		abilityTitleMap.Add(Ability.Magnetism, "ID_AV_MAGN");
		abilityTitleMap.Add(Ability.Bomberman, "ID_AV_BOMB");
		abilityTitleMap.Add(Ability.Ghost, "ID_AV_GOHST");
		abilityTitleMap.Add(Ability.SilverSpoon, "ID_AV_SSPOON");
		abilityTitleMap.Add(Ability.Agro, "ID_AV_AGRO");
		abilityTitleMap.Add(Ability.Fortunate, "ID_AV_FORTU");
		abilityTitleMap.Add(Ability.Matrix, "ID_AV_MATRIX");
		abilityTitleMap.Add(Ability.Nemesis, "ID_AV_NEMES");
		abilityTitleMap.Add(Ability.Advertiser, "ID_AV_ADVER");
		abilityTitleMap.Add(Ability.Swoop, "ID_AV_SWOOP");
		abilityTitleMap.Add(Ability.Radar, "ID_AV_RADAR");
		abilityTitleMap.Add(Ability.GroupHunting, "ID_AV_GROUP");
		abilityTitleMap.Add(Ability.Negotiator, "ID_AV_NEGO");
		abilityTitleMap.Add(Ability.Doppelganger, "ID_AV_DOPP");
		abilityTitleMap.Add(Ability.TopPredator, "ID_AV_TOPP");
		abilityTitleMap.Add(Ability.MagicChance, "ID_AV_MAGIC");
		abilityTitleMap.Add(Ability.GoldSpoon, "ID_AV_GSPOON");
		abilityTitleMap.Add(Ability.Alchemist, "ID_AV_ALCHE");
		abilityTitleMap.Add(Ability.Combo, "ID_AV_COMBO");
		abilityTitleMap.Add(Ability.Sale, "ID_AV_SALE");
		abilityTitleMap.Add(Ability.CellDivision, "ID_AV_CELL");
		abilityTitleMap.Add(Ability.ArousalPotion, "ID_AV_AROSU");
		abilityTitleMap.Add(Ability.Anthrax, "ID_AV_ANTH");
		abilityTitleMap.Add(Ability.GlucoseSpray, "ID_AV_GLUCO");
		abilityTitleMap.Add(Ability.CommaBacillus, "ID_AV_COMMA");
		abilityTitleMap.Add(Ability.RottenTooth, "ID_AV_ROTTON");
		abilityTitleMap.Add(Ability.Fermentation, "ID_AV_FERMEN");
		abilityTitleMap.Add(Ability.Spore, "ID_AV_SPORE");
		abilityTitleMap.Add(Ability.Penicillin, "ID_AV_PENIC");
		abilityTitleMap.Add(Ability.Ovulation, "ID_AV_OVUL");

		abilityExpMap.Add(Ability.Rider, "ID_AV_RIDER_EXP");
		abilityExpMap.Add(Ability.Gembler, "ID_AV_GEMB_EXP");
		abilityExpMap.Add(Ability.Berserker, "ID_AV_BERS_EXP");
		abilityExpMap.Add(Ability.Bodybuilder, "ID_AV_BODY_EXP");
		abilityExpMap.Add(Ability.Collector, "ID_AV_COLL_EXP");
		abilityExpMap.Add(Ability.Lockon, "ID_AV_LOCK_EXP");
		abilityExpMap.Add(Ability.Frozen, "ID_AV_FROZ_EXP");
		abilityExpMap.Add(Ability.Buffer, "ID_AV_BUFF_EXP");
		abilityExpMap.Add(Ability.Resistance, "ID_AV_REGI_EXP");
		abilityExpMap.Add(Ability.Hunter, "ID_AV_HUNT_EXP");
		abilityExpMap.Add(Ability.CopperSpoon, "ID_AV_CSPOON_EXP");
		abilityExpMap.Add(Ability.Lasso, "ID_AV_LASSO_EXP");
		abilityExpMap.Add(Ability.Dominant, "ID_AV_DOMI_EXP");
		abilityExpMap.Add(Ability.Magnetism, "ID_AV_MAGN_EXP");
		abilityExpMap.Add(Ability.Bomberman, "ID_AV_BOMB_EXP");
		abilityExpMap.Add(Ability.Ghost, "ID_AV_GOHST_EXP");
		abilityExpMap.Add(Ability.SilverSpoon, "ID_AV_SSPOON_EXP");
		abilityExpMap.Add(Ability.Agro, "ID_AV_AGRO_EXP");
		abilityExpMap.Add(Ability.Fortunate, "ID_AV_FORTU_EXP");
		abilityExpMap.Add(Ability.Matrix, "ID_AV_MATRIX_EXP");
		abilityExpMap.Add(Ability.Nemesis, "ID_AV_NEMES_EXP");
		abilityExpMap.Add(Ability.Advertiser, "ID_AV_ADVER_EXP");
		abilityExpMap.Add(Ability.Swoop, "ID_AV_SWOOP_EXP");
		abilityExpMap.Add(Ability.Radar, "ID_AV_RADAR_EXP");
		abilityExpMap.Add(Ability.GroupHunting, "ID_AV_GROUP_EXP");
		abilityExpMap.Add(Ability.Negotiator, "ID_AV_NEGO_EXP");
		abilityExpMap.Add(Ability.Doppelganger, "ID_AV_DOPP_EXP");
		abilityExpMap.Add(Ability.TopPredator, "ID_AV_TOPP_EXP");
		abilityExpMap.Add(Ability.MagicChance, "ID_AV_MAGIC_EXP");
		abilityExpMap.Add(Ability.GoldSpoon, "ID_AV_GSPOON_EXP");
		abilityExpMap.Add(Ability.Alchemist, "ID_AV_ALCHE_EXP");
		abilityExpMap.Add(Ability.Combo, "ID_AV_COMBO_EXP");
		abilityExpMap.Add(Ability.Sale, "ID_AV_SALE_EXP");
		abilityExpMap.Add(Ability.CellDivision, "ID_AV_CELL_EXP");
		abilityExpMap.Add(Ability.ArousalPotion, "ID_AV_AROSU_EXP");
		abilityExpMap.Add(Ability.Anthrax, "ID_AV_ANTH_EXP");
		abilityExpMap.Add(Ability.GlucoseSpray, "ID_AV_GLUCO_EXP");
		abilityExpMap.Add(Ability.CommaBacillus, "ID_AV_COMMA_EXP");
		abilityExpMap.Add(Ability.RottenTooth, "ID_AV_ROTTON_EXP");
		abilityExpMap.Add(Ability.Fermentation, "ID_AV_FERMEN_EXP");
		abilityExpMap.Add(Ability.Spore, "ID_AV_SPORE_EXP");
		abilityExpMap.Add(Ability.Penicillin, "ID_AV_PENIC_EXP");
		abilityExpMap.Add(Ability.Ovulation, "ID_AV_OVUL_EXP");
	}

	private void loadIcon() {
		abilityIconMap.Add(Ability.Rider, "ability_icon_rider");
		abilityIconMap.Add(Ability.Gembler, "ability_icon_gembler");
		abilityIconMap.Add(Ability.Berserker, "ability_icon_berserker");
		abilityIconMap.Add(Ability.Bodybuilder, "ability_icon_bodybuilder");
		abilityIconMap.Add(Ability.Collector, "ability_icon_collector");
		abilityIconMap.Add(Ability.Lockon, "ability_icon_lockon");
		abilityIconMap.Add(Ability.Frozen, "ability_icon_frozen");
		abilityIconMap.Add(Ability.Buffer, "ability_icon_buffer");
		abilityIconMap.Add(Ability.Resistance, "ability_icon_resistance");
		abilityIconMap.Add(Ability.Hunter, "ability_icon_hunter");
		abilityIconMap.Add(Ability.CopperSpoon, "ability_icon_copperspoon");
		abilityIconMap.Add(Ability.Lasso, "ability_icon_lasso");
		abilityIconMap.Add(Ability.Dominant, "ability_icon_domi");
		abilityIconMap.Add(Ability.Magnetism, "ability_icon_magnetism");
		abilityIconMap.Add(Ability.Bomberman, "ability_icon_bomberman");
		abilityIconMap.Add(Ability.Ghost, "ability_icon_ghost");
		abilityIconMap.Add(Ability.SilverSpoon, "ability_icon_silverspoon");
		abilityIconMap.Add(Ability.Agro, "ability_icon_agro");
		abilityIconMap.Add(Ability.Fortunate, "ability_icon_fortunate");
		abilityIconMap.Add(Ability.Matrix, "ability_icon_matrix");
		abilityIconMap.Add(Ability.Nemesis, "ability_icon_nemesis");
		abilityIconMap.Add(Ability.Advertiser, "ability_icon_advertiser");
		abilityIconMap.Add(Ability.Swoop, "ability_icon_swoop");
		abilityIconMap.Add(Ability.Radar, "ability_icon_radar");
		abilityIconMap.Add(Ability.GroupHunting, "ability_icon_grouphunting");
		abilityIconMap.Add(Ability.Negotiator, "ability_icon_negotiator");
		abilityIconMap.Add(Ability.Doppelganger, "ability_icon_doppelganger");
		abilityIconMap.Add(Ability.TopPredator, "ability_icon_toppredator");
		abilityIconMap.Add(Ability.MagicChance, "ability_icon_magicchance");
		abilityIconMap.Add(Ability.GoldSpoon, "ability_icon_goldspoon");
		abilityIconMap.Add(Ability.Alchemist, "ability_icon_alchemist");
		abilityIconMap.Add(Ability.Combo, "ability_icon_combo");
		abilityIconMap.Add(Ability.Sale, "ability_icon_sale");
		abilityIconMap.Add(Ability.CellDivision, "ability_icon_celldivision");
		abilityIconMap.Add(Ability.ArousalPotion, "ability_icon_arousalpotion");
		abilityIconMap.Add(Ability.Anthrax, "ability_icon_anthrax");
		abilityIconMap.Add(Ability.GlucoseSpray, "ability_icon_glucosespray");
		abilityIconMap.Add(Ability.CommaBacillus, "ability_icon_commabacillus");
		abilityIconMap.Add(Ability.RottenTooth, "ability_icon_rottentooth");
		abilityIconMap.Add(Ability.Fermentation, "ability_icon_fermentation");
		abilityIconMap.Add(Ability.Spore, "ability_icon_spore");
		abilityIconMap.Add(Ability.Penicillin, "ability_icon_penicillin");
		abilityIconMap.Add(Ability.Ovulation, "ability_icon_ovulation");
	}
	
	/// <summary>
	/// Evolution 1 to 3 draws a random ability not already held by the stage; evolution 4 (equal to
	/// evoAbilityList.Length) grants the stage's unique ability instead.
	/// </summary>
	public void addRandomAbility(int stageId, int evolution) {
		// Evolution must be 1 to 4: index 0 holds null, and values above 4 fall outside the array.
		// Example: evolution 2 draws from the 12 tier-2 abilities minus those the stage holds,
		// while evolution 4 returns specialAbilityMap[stageId].
		ArrayList abilityList;
		if(abilityListMap.ContainsKey(stageId)) {
			abilityList = abilityListMap[stageId];
		} else {
			// A stage without a loaded list gets an empty one stored under its id, so later draws
			// reuse it. The chosen ability is not added to this list here.
			abilityList = new ArrayList();
			abilityListMap[stageId] = abilityList;
		}

		Ability ability;
		if(evolution == evoAbilityList.Length) {
			ability = getUniqueAbility(stageId);
		} else {
			ability = getRandomAbility(evolution, abilityList);
		}

		// None means the tier has no ability left for this stage, or the stage has no unique
		// ability. In either case nothing is granted.
		if(ability == Ability.None) {
			return;
		}
		if(!controllerMap.ContainsKey(stageId)) {
			return;
		}

		controllerMap[stageId].addAbility(ability);
	}

	public string getTitle(Ability a) {
		if(abilityTitleMap.ContainsKey(a)) {
			// The localized title is followed by a parenthesised tier or stage label from
			// getSubInformation. Abilities without a title key, such as None, yield an empty
			// string.
			return LanguageManager.instance.getText(abilityTitleMap[a]) + getSubInformation(a);
		} else {
			return "";
		}
	}

	/// <summary>
	/// The tiers are checked in order 1 to 3 first, then the unique-ability table. Example: Sale
	/// gets the tier-3 label, and Spore gets the name of stage 8's controller plus the unique
	/// label.
	/// </summary>
	private string getSubInformation(Ability a) {
		if(evoAbilityList[1].Contains(a)) {
			return " (" + LanguageManager.instance.getText("ID_SUPER_GERM_AB") + ")";
		}
		if(evoAbilityList[2].Contains(a)) {
			return " (" + LanguageManager.instance.getText("ID_IMMUNE_GERM_AB") + ")";
		}
		if(evoAbilityList[3].Contains(a)) {
			return " (" + LanguageManager.instance.getText("ID_MUTATION_GERM_AB") + ")";
		}

		foreach(int i in specialAbilityMap.Keys) {
			if(specialAbilityMap[i]==a) {
				// The key found is the stage id, which is used to fetch the StageController whose
				// stageName labels the unique ability. If no controller exists for that stage, no
				// suffix is added.
				StageController c = StageManager.instance.getController(i);
				if(c == null) {
					return "";
				} else {
					return " (" + LanguageManager.instance.getText(c.stageName) + " " + LanguageManager.instance.getText("ID_UNIQUE_AB") + ")";
				}
			}
		} 

		return "";
	}

	public string getExplanation(Ability a) {
		if(abilityExpMap.ContainsKey(a)) {
			return LanguageManager.instance.getText(abilityExpMap[a]);
		} else {
			return "";
		}
	}

	/// <summary>
	/// Returns the tier from 1 to 3, or 0 for unique abilities and anything in no tier. Example:
	/// Combo returns 3 and CellDivision returns 0.
	/// </summary>
	public int getAbilityLevel(Ability a) {
		for(int i=1;i<evoAbilityList.Length;i++) {
			if(evoAbilityList[i].Contains(a)) {
				return i;
			}
		}
		return 0;
	}

	public string getIcon(Ability a) {
		if(abilityIconMap.ContainsKey(a)) {
			// Both a missing key and an empty name fall back to "unknown", so callers always get a
			// non-empty name.
			if(abilityIconMap[a] == "") {
				return "unknown";
			} else {
				return abilityIconMap[a];
			}

		} else {
			return "unknown";
		}
	}

	private Ability getRandomAbility(int evolution, ArrayList existAbilityList) {
		// The tier list is cloned so that removing held abilities leaves the shared tier table
		// intact. ArrayList.Remove removes the first match and ignores values that are not
		// present.
		ArrayList candidates = (ArrayList) evoAbilityList[evolution].Clone();

		foreach(Ability ab in existAbilityList) {
			candidates.Remove(ab);
		}

		if(candidates.Count == 0) {
			return Ability.None;
		} else {
			// The int overload of Random.Range excludes its maximum, so the index runs from 0 to
			// Count minus 1. Example: a stage holding Combo and Sale leaves 5 of the 7 tier-3
			// abilities, so the index is 0 to 4.
			return (Ability) candidates[Random.Range(0, candidates.Count)];
		}
	}

	public Ability getUniqueAbility(int stageId) {
		if(specialAbilityMap.ContainsKey(stageId)) {
			return specialAbilityMap[stageId];
		} else {
			return Ability.None;
		}
	}

	public Ability getAbilityByString(string ability) {
		// The name must equal the enum member's ToString output exactly, so "Sale" gives
		// Ability.Sale and "sale" gives None. Only abilities with a title entry can be found.
		foreach(Ability i in abilityTitleMap.Keys) {
			if(i.ToString() == ability) {
				return i;
			}
		}

		return Ability.None;
	}

	public void setController(int stageId, AbilityController c) {
		// Registering the same stage id twice throws, because Dictionary.Add rejects duplicate
		// keys.
		controllerMap.Add(stageId, c);
	}

	public AbilityController getController(int stageId) {
		// Unlike the other lookups, this has no fallback. An unregistered stage id throws
		// KeyNotFoundException.
		return controllerMap[stageId];
	}
}
