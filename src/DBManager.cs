/*
 * Keeps a game's saved progress in a local SQLite file, with one USER row of user-wide values plus
 * rows per stage id in STAGE and ABILITY. Start opens the connection, creates any missing tables,
 * migrates the schema up to DB_VER, then creates or loads the user row, and only after that
 * reports ready. Public getters each run their own SELECT and return the last row read, or a zero
 * default when nothing matches. Writes mostly happen in saveToDB on pause or quit, which pulls
 * current values from the other managers and hands them to private setters that build the SQL text
 * for each call. USER updates carry no WHERE clause, so they assume that table holds a single row.
 */
using UnityEngine;
using System;
using System.Data;
using Mono.Data.Sqlite;
using System.Collections;
using System.Globalization;


public class DBManager : MonoBehaviour {
	/// <summary>
	/// Read during a save for the current guide step, and checked through isReady before any save
	/// runs.
	/// </summary>
	[SerializeField] private GuideController guideController;

	/// <summary>
	/// Set by initData, either to a new random id or to the stored one, and also by setUserId and
	/// readInitData.
	/// </summary>
	public string uid;

	/// <summary>
	/// Schema version this code expects. upgradeDatabase steps a stored version up to it one block
	/// at a time, so raising it needs a block for each new step inside the loop. Without that block
	/// the version never reaches this value and the loop does not end.
	/// </summary>
	private const int DB_VER = 2;
	private IDbConnection dbConn;

	/// <summary>
	/// Becomes true only at the end of Start; saveToDB writes nothing while it is false.
	/// </summary>
	private bool isLoadingCompleted;

	private DateTime lastDBSavedTime;


	/// <summary>
	/// The order matters. The tables must exist before upgradeDatabase counts the DB row. The
	/// migration must run before initData, because initData's INSERT names the evaluation column,
	/// which an older USER table lacks until version 1 to 2 has run. If opening fails, the error is
	/// only logged and the later steps still run.
	/// </summary>
	private void Start() {
		openDatabase();
		createDatabase();
		upgradeDatabase();
		initData();
		isLoadingCompleted = true;
		Debug.Log("DBManager init completed");
	}


	private static DBManager mInstance = null;
	/// <summary>
	/// Returns whatever object the constructor last assigned; it is null before any DBManager has
	/// been constructed.
	/// </summary>
	public static DBManager instance {
		get {
			return mInstance;
		}
	}
	/// <summary>
	/// Publishes this object as the static instance, so a DBManager constructed later replaces it.
	/// </summary>
	private DBManager() {
		mInstance = this;
	}


	/// <summary>
	/// False until Start has finished every setup step, including creating or loading the user row.
	/// </summary>
	public bool isReady() {
		return isLoadingCompleted;
	}


	/// <summary>
	/// Counts USER rows to tell a new user from a returning one. If there are several rows, the
	/// last value read wins both for the count and for the id.
	/// </summary>
	private void initData() {
		// initialize if it's a new user
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT count(*) from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		int rowCount = 0;
		while (reader.Read()) {
			rowCount = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		Debug.Log("initData() rowCount = " + rowCount);
		// A new user gets a 16-character random id, zeros for progress, DateTime.MinValue written
		// as "0001-01-01 00:00:00" for last_game_time, the language manager's default language,
		// sound 1 and evaluation 0.
		if (rowCount == 0) {	// init
			uid = generateRandomUserId();
			dbCmd = dbConn.CreateCommand();
			sqlQuery = "INSERT INTO USER (id, last_unlocked_stage, guide_step, ad_score_remain_time, ad_speed_remain_time, score, sps, mag, last_game_time, lang, sound, evaluation)"
						+ "VALUES('" + uid + "', 0, 0, 0, 0, 0, 0, 0, '" + DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") + "', "+(int)LanguageManager.instance.getDefaultLanguage()+", " + 1 + ", 0);";
			dbCmd.CommandText = sqlQuery;
			dbCmd.ExecuteNonQuery();
			dbCmd.Dispose();
			Debug.Log("initData() insert init data, id = " + uid);
		} else {
			dbCmd = dbConn.CreateCommand();
			sqlQuery = "SELECT id from USER;";
			dbCmd.CommandText = sqlQuery;
			reader = dbCmd.ExecuteReader();
			while (reader.Read()) {
				uid = reader.GetString(0);
			}
			dbCmd.Dispose();
			Debug.Log("initData() load init data, id = " + uid);
		}
		dbCmd = null;
	}
	/// <summary>
	/// The DB table holds one row with the schema version. An empty DB table is taken as a freshly
	/// created file whose tables already have the current columns, so DB_VER is recorded and no
	/// migration runs.
	/// </summary>
	private void upgradeDatabase()
	{
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT count(*) from DB;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		int rowCount = 0;
		while (reader.Read()) {
			rowCount = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		Debug.Log("upgradeDatabase() rowCount = " + rowCount);
		int dbVer = 0;
		if (rowCount == 0) {	// init
			dbCmd = dbConn.CreateCommand();
			sqlQuery = "INSERT INTO DB (ver) VALUES(" + DB_VER + ");";
			dbCmd.CommandText = sqlQuery;
			dbCmd.ExecuteNonQuery();
			dbCmd.Dispose();
			dbVer = DB_VER;
			Debug.Log("createDatabase() insert init data");
		} else {
			dbCmd = dbConn.CreateCommand();
			sqlQuery = "SELECT ver from DB;";
			dbCmd.CommandText = sqlQuery;
			reader = dbCmd.ExecuteReader();
			while (reader.Read()) {
				dbVer = reader.GetInt32(0);
			}
			dbCmd.Dispose();
			Debug.Log("createDatabase() get db ver = " + dbVer);
		}

		// Update database
		if (dbVer < DB_VER) {
			// Each block raises dbVer by one, so a later if in the same pass sees the new value.
			// For example, a stored 0 runs the first block and then the second in one pass, ending
			// at 2 and leaving the loop.
			while (dbVer < DB_VER) {
				// Version 0 files have a STAGE table without boss_level. Rows that already exist
				// get 0, so that getBossLevel reads a number.
				if (dbVer == 0) {
					dbCmd = dbConn.CreateCommand();
					sqlQuery = "ALTER TABLE STAGE ADD boss_level INTEGER;";
					dbCmd.CommandText = sqlQuery;
					dbCmd.ExecuteNonQuery();
					dbCmd.Dispose();

					dbCmd = dbConn.CreateCommand();
					sqlQuery = "UPDATE STAGE SET boss_level=0;";
					dbCmd.CommandText = sqlQuery;
					dbCmd.ExecuteNonQuery();
					dbCmd.Dispose();
					dbVer++;

					Debug.Log("updated DB ver 0 -> 1");
				}
				// Version 1 files have a USER table without evaluation. Setting 0 matches what
				// initData inserts for new users, and isEvaluationCompleted reads it as false.
				if (dbVer == 1) {
					dbCmd = dbConn.CreateCommand();
					sqlQuery = "ALTER TABLE USER ADD evaluation INTEGER;";
					dbCmd.CommandText = sqlQuery;
					dbCmd.ExecuteNonQuery();
					dbCmd.Dispose();

					dbCmd = dbConn.CreateCommand();
					sqlQuery = "UPDATE USER SET evaluation=0;";
					dbCmd.CommandText = sqlQuery;
					dbCmd.ExecuteNonQuery();
					dbCmd.Dispose();
					dbVer++;

					Debug.Log("updated DB ver 1 -> 2");
				}
			}

			// The final version is written once, after every step in the loop has run.
			dbCmd = dbConn.CreateCommand();
			sqlQuery = "UPDATE DB SET ver=" + DB_VER + ";";
			dbCmd.CommandText = sqlQuery;
			dbCmd.ExecuteNonQuery();
			dbCmd.Dispose();
		}
		dbCmd = null;
	}


	/// <summary>
	/// Reads USER columns by position, in the order that createDatabase declares them, so index 10
	/// is sound. Migrated tables get evaluation appended at the end, so the positions still line
	/// up; index 11 is not read here. The values go only to the log, and the lasting effect is
	/// setting uid.
	/// </summary>
	private void readInitData() {
		int lastUnlockedStage = 0;
		int guideStep = 0;
		float adsScoreRemainTime = 0.0f;
		float adsSpeedRemainTime = 0.0f;
		float score = 0.0f;
		float sps = 0.0f;
		float mag = 0.0f;
		string lastGameTimeStr = "";
		int lang = 0;
		bool isSoundEnabled = true;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT * from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			uid = reader.GetString(0);
			lastUnlockedStage = reader.GetInt32(1);
			guideStep = reader.GetInt32(2);
			adsScoreRemainTime = reader.GetFloat(3);
			adsSpeedRemainTime = reader.GetFloat(4);
			score = reader.GetFloat(5);
			sps = reader.GetFloat(6);
			mag = reader.GetFloat(7);
			lastGameTimeStr = reader.GetString(8);
			lang = reader.GetInt32(9);
			isSoundEnabled = (reader.GetInt32(10) == 1);
		}
		dbCmd.Dispose();
		dbCmd = null;
		Debug.Log("Read init data = (" + uid + ", " + lastUnlockedStage + ", " + guideStep + ", " + adsScoreRemainTime + ", " + adsSpeedRemainTime + ", " + score + ", " + sps +  ", " + mag + ", " + lastGameTimeStr + ", " + lang + ", " + isSoundEnabled.ToString() + ")");
	}


	private void openDatabase()
	{
        string path;
		// On Android the file sits under persistentDataPath; every other platform, the editor
		// included, uses dataPath. The same file name is used in both cases.
		if (Application.platform == RuntimePlatform.Android) {
            path = Application.persistentDataPath + "/" + "nemo" +".db";
        } else {
            path = Application.dataPath + "/" + "nemo" +".db";
        }
		
		// Mono.Data.Sqlite takes a "URI=file:" connection string, and SQLite creates the file if
		// it is not there yet.
		dbConn = new SqliteConnection("URI=file:" + path);

		// A failed open is logged and swallowed, so Start goes on and the next command runs on a
		// connection that is not open.
		try {
			dbConn.Open();
		} catch (Exception ex) {
			Debug.LogError(ex.ToString ());
		}
	}


	/// <summary>
	/// Setting dbConn to null makes a second call do nothing; any getter or setter called
	/// afterwards has no connection to use.
	/// </summary>
	private void closeDatabase() {
		if(dbConn != null) {
			try {
				dbConn.Close();
			} catch (Exception ex) {
				Debug.LogError(ex.ToString());
			}
			dbConn = null;
		}
	}


	private void OnApplicationPause(bool pause) {
		// Saves only when the app is going into pause; a resume (pause false) does nothing.
		if(!pause)
			return;

		StartCoroutine(saveToDB());
	}
	private void OnApplicationQuit()
	{
		// StartCoroutine runs the body at once up to its first yield. saveToDB does all of its
		// writes before its only yield at the very end, so every write has finished before
		// closeDatabase runs on the next line.
		StartCoroutine(saveToDB());
		closeDatabase();
	}
	private IEnumerator saveToDB()
	{
		// Nothing is written in the editor, before Start has finished, or while any manager
		// reports it is not ready.
		if (Application.isEditor || !isLoadingCompleted || !isAllOfManagerReady()) {
			yield break;
		}
		Debug.Log("Start >> save to DB");

		// User-wide values come first, each taken from its manager at this moment and written with
		// its own UPDATE.
		setLastUnlockedStage(StageManager.instance.lastUnlockedStageId);
		setGuideStep(guideController.currentGuideStep);
		setAdsScoreRemainTime(AdsManager.instance.getRewardDuration(AdsCategory.SCORE));
		setAdsSpeedRemainTime(AdsManager.instance.getRewardDuration(AdsCategory.SPEED));
		setScore(ScoreManager.instance.getScore());
		setSps(ScoreManager.instance.getSps(ScoreManager.ALL_STAGE));
		setMag(ScoreManager.instance.getPersistentMagnification());
		setLanguage((int)LanguageManager.instance.currentLanguage);
		setSoundEnabled(SoundManager.instance.isSoundOn);

		// Stage ids run from 1 to maxStage inclusive. Stage 0 is never written here. The user-wide
		// sps is saved separately above, using ALL_STAGE.
		for (int i=1; i<=StageManager.instance.maxStage; i++) {
			// save stage info
			setStageSps(i, ScoreManager.instance.getSps(i));
			// A stage with no controller still gets a row, filled with zeros and
			// GermEvolution.NONE.
			StageController stageController = StageManager.instance.getController(i);
			// Every per-stage setter runs its own count and then an UPDATE or an INSERT. Because
			// setStageSps runs first, a new stage id is inserted there, and these later calls find
			// the row and update it.
			setLevelInfo(i, stageController == null? 0 : stageController.getPlayerGermLevel(GermLevelType.SIZE),
								stageController == null? 0 : stageController.getPlayerGermLevel(GermLevelType.SPEED),
								stageController == null? 0 : stageController.getPlayerGermLevel(GermLevelType.ATTACK),
								stageController == null? 0 : stageController.getPlayerGermLevel(GermLevelType.SCORE));
			setEatCount(i, stageController == null? 0 : stageController.eatCount);
			setGermEvolution(i, stageController == null? (int)GermEvolution.NONE : stageController.getPlayerGermEvolution());
			setBossLevel(i, stageController == null? 0 : stageController.getBossLevel());
			AbilityController abilityController = AbilityManager.instance.getController(i);
			// An empty list is stored as an empty string, which getAbilityList reads back as an
			// empty list.
			setAbilityList(i, abilityController == null? new ArrayList() : abilityController.getAbilityList());
		}
		// Written last; setLastGameTime may skip the write on its own, see below.
		setLastGameTime();

		Debug.Log("End << save to DB");
		yield return null;
	}
	/// <summary>
	/// Every manager and the guide controller must report ready; the &amp;&amp; chain stops at the
	/// first one that does not.
	/// </summary>
	private bool isAllOfManagerReady() {
		return (StageManager.instance.isReady() && guideController.isReady() && AdsManager.instance.isReady()
				&& ScoreManager.instance.isReady() && LanguageManager.instance.isReady() && SoundManager.instance.isReady()
				&& AbilityManager.instance.isReady());
	}


	/// <summary>
	/// IF NOT EXISTS leaves existing tables and their columns as they are, and only new files get
	/// the full current schema.
	/// </summary>
	private void createDatabase()
	{
		IDbCommand dbCmd = dbConn.CreateCommand();
		// One row with the schema version, read and written by upgradeDatabase.
		string sqlQuery = "CREATE TABLE IF NOT EXISTS DB (ver INTEGER)";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
		
		dbCmd = dbConn.CreateCommand();
		// A single-row table of user-wide values, updated by the setters without any WHERE clause.
		sqlQuery = "CREATE TABLE IF NOT EXISTS USER (" +
			"id                   TEXT," +
			"last_unlocked_stage  INTEGER," +
			"guide_step           INTEGER," +
			"ad_score_remain_time REAL," +
			"ad_speed_remain_time REAL," +
			"score                REAL," +
			"sps                  REAL," +
			"mag                  REAL," +
			"last_game_time       TEXT," +
			"lang                 INTEGER," +
			"sound                INTEGER," +	// boolean
			"evaluation           INTEGER" +	// boolean
			"); ";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		// No key is declared on id, so the STAGE setters keep one row per stage by counting first
		// and then choosing UPDATE or INSERT.
		sqlQuery = "CREATE TABLE IF NOT EXISTS STAGE (id INTEGER, sps REAL, size_level INTEGER," +
				" speed_level INTEGER, attack_level INTEGER, score_level INTEGER, eat INTEGER, germ_evolution INTEGER, boss_level INTEGER)";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		// One row per stage id, with the stage's abilities in one text field, each name followed
		// by ';'.
		sqlQuery = "CREATE TABLE IF NOT EXISTS ABILITY (id INTEGER, ability TEXT)";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}


	/// <summary>
	/// Resets the stored USER stage, score and sps and deletes every STAGE row. ABILITY rows, guide
	/// step, mag, ad times and settings are kept. These values stay in the file only until the next
	/// saveToDB writes the managers' in-memory values back.
	/// </summary>
	public void transcendence() {
		setLastUnlockedStage(0);
		setScore(10.0f);	// start with 10 score instead of 0
		setSps(0.0f);
		deleteAllStageInfo();
	}

	/// <summary>
	/// Builds 16 characters from a 36-character list. The int overload of Random.Range excludes its
	/// maximum, so each index falls in 0..35.
	/// </summary>
	private string generateRandomUserId() {
		string charList = "abcdefghijklmnopqrstuvwxyz0123456789";
		string userId = "";
		for (int i = 0; i < 16; i ++) {
			userId += charList[UnityEngine.Random.Range(0, charList.Length)].ToString();
		}
		return userId;
	}

	/// <summary>
	/// Every getter below follows the same pattern: it starts from a zero default, runs one SELECT,
	/// keeps the value of the last row read, and returns the default when no row matches.
	/// </summary>
	public int getLastUnlockedStage() {
		int stage = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT last_unlocked_stage from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			stage = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return stage;
	}
	public int getGuideStep() {
		int step = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT guide_step from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			step = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return step;
	}
	public float getAdsScoreRemainTime() {
		float time = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT ad_score_remain_time from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			time = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return time;
	}
	public float getAdsSpeedRemainTime() {
		float time = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT ad_speed_remain_time from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			time = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return time;
	}
	public float getScore() {
		float score = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT score from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			score = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return score;
	}
	public float getSps() {
		float sps = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT sps from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			sps = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return sps;
	}
	public float getMag() {
		float mag = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT mag from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			mag = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return mag;
	}
	/// <summary>
	/// DateTime.Parse reads the "yyyy-MM-dd HH:mm:ss" text written by initData or setLastGameTime;
	/// a new user gives DateTime.MinValue. With no USER row the string stays empty, and Parse
	/// throws a FormatException.
	/// </summary>
	public DateTime getLastGameTime() {
		string timeStr = "";

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT last_game_time from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			timeStr = reader.GetString(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return DateTime.Parse(timeStr);
	}
	public int getLanguage() {
		int lang = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT lang from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			lang = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return lang;
	}
	/// <summary>
	/// Only a stored 1 counts as enabled, matching the 1 or 0 that setSoundEnabled writes.
	/// </summary>
	public bool isSoundEnabled() {
		int isSoundEnabled = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT sound from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			isSoundEnabled = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return (isSoundEnabled == 1);
	}
	/// <summary>
	/// True only after setEvaluationComplete has stored 1; new and migrated rows hold 0.
	/// </summary>
	public bool isEvaluationCompleted() {
		int evaluation = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT evaluation from USER;";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			evaluation = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return (evaluation == 1);
	}

	/// <summary>
	/// The per-stage getters filter on the stage id and return 0 for a stage with no row, for
	/// example after transcendence has deleted every STAGE row.
	/// </summary>
	public float getStageSps(int stageId) {
		float sps = 0.0f;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT sps from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			sps = reader.GetFloat(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return sps;
	}
	public int getSizeLevel(int stageId) {
		int level = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT size_level from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			level = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return level;
	}
	public int getSpeedLevel(int stageId) {
		int level = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT speed_level from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			level = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return level;
	}
	public int getAttackLevel(int stageId) {
		int level = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT attack_level from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			level = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return level;
	}
	public int getScoreLevel(int stageId) {
		int level = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT score_level from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			level = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return level;
	}
	public int getEatCount(int stageId) {
		int eat = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT eat from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			eat = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return eat;
	}
	/// <summary>
	/// Version 0 files got this column through upgradeDatabase, with 0 written to rows that already
	/// existed.
	/// </summary>
	public int getBossLevel(int stageId) {
		int level = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT boss_level from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			level = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return level;
	}
	/// <summary>
	/// Returns the stored number as an int; saveToDB writes the value from the stage controller, or
	/// GermEvolution.NONE as an int.
	/// </summary>
	public int getGermEvolution(int stageId) {
		int evolution = 0;

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT germ_evolution from STAGE where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			evolution = reader.GetInt32(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		return evolution;
	}

	/// <summary>
	/// The stored form is each Ability name followed by ';'. For example, two abilities give
	/// "A;B;", and Split returns "A", "B" and "". Only entries that do not map to Ability.None are
	/// kept. A stage with no row gives an empty string.
	/// </summary>
	public ArrayList getAbilityList(int stageId) {
		string abilityStr = "";

		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "SELECT ability from ABILITY where id="+stageId+";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		while (reader.Read()) {
			abilityStr = reader.GetString(0);
		}
		dbCmd.Dispose();
		dbCmd = null;

		string[] abilityArr = abilityStr.Split(';');
		ArrayList list = new ArrayList();
		foreach (string abilityName in abilityArr) {
			Ability ability = AbilityManager.instance.getAbilityByString(abilityName);
			if (ability == Ability.None)
				continue;
			list.Add(ability);
		}

		return list;
	}


	/// <summary>
	/// Unlike the other setters, this one binds the id as a parameter, and a null uid is stored as
	/// NULL. The field is updated before the write, and every USER row gets the new id.
	/// </summary>
	public void setUserId(string uid) {
		this.uid = uid;
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET id=@id;";
		dbCmd.CommandText = sqlQuery;
		IDbDataParameter idParam = dbCmd.CreateParameter();
		idParam.ParameterName = "@id";
		idParam.Value = (object)uid ?? DBNull.Value;
		dbCmd.Parameters.Add(idParam);
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	/// <summary>
	/// Like every USER setter here, this one updates all USER rows, which relies on the table
	/// holding just one.
	/// </summary>
	private void setLastUnlockedStage(int stage) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET last_unlocked_stage="+stage+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setGuideStep(int guideStep) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET guide_step="+guideStep+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setAdsScoreRemainTime(float time) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		// Invariant formatting keeps '.' as the decimal separator in any locale; for example 1.5
		// becomes "1.5", not "1,5", which would split into two SQL values.
		string sqlQuery = "UPDATE USER SET ad_score_remain_time="+time.ToString(CultureInfo.InvariantCulture)+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setAdsSpeedRemainTime(float time) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET ad_speed_remain_time="+time.ToString(CultureInfo.InvariantCulture)+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setScore(float score) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET score="+score.ToString(CultureInfo.InvariantCulture)+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setSps(float sps) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET sps="+sps.ToString(CultureInfo.InvariantCulture)+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	private void setMag(float mag) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET mag="+mag.ToString(CultureInfo.InvariantCulture)+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
	/// <summary>
	/// No write happens while the reconnect score panel is showing. If the reconnect manager flags
	/// cheating, DateTime.MinValue is stored instead of the current local time.
	/// </summary>
	public void setLastGameTime() {
		if (ReconnectManager.instance.isShowingReconnectScorePanel()) {
			return;
		}
		DateTime t = ReconnectManager.instance.isCheating ? DateTime.MinValue : DateTime.Now;
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET last_game_time='" + t.ToString("yyyy-MM-dd HH:mm:ss") + "';";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	private void setLanguage(int lang) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET lang="+lang+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	private void setSoundEnabled(bool enable) {
		IDbCommand dbCmd = dbConn.CreateCommand();
		// Stores 1 or 0, the only values that isSoundEnabled tells apart.
		string sqlQuery = "UPDATE USER SET sound=" + (enable ? "1" : "0") + ";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Sets evaluation to 1, which isEvaluationCompleted reads as true.
	/// </summary>
	public void setEvaluationComplete() {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "UPDATE USER SET evaluation="+1+";";
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Checks for an existing row first. For example, if stage 3 has no row, this inserts (3, sps,
	/// 0, 0, 0, 0, 0, 0, 0), and the setters that follow in saveToDB then update that row.
	/// </summary>
	private void setStageSps(int stageId, float sps) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from STAGE where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE STAGE SET sps="+sps.ToString(CultureInfo.InvariantCulture)+" where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO STAGE (id, sps, size_level, speed_level, attack_level, score_level, eat, germ_evolution, boss_level) VALUES (" +
						stageId + ", " + sps.ToString(CultureInfo.InvariantCulture) + ", 0, 0, 0, 0, 0, 0, 0);";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Updates the four level columns together, or inserts a row with zeros for sps, eat,
	/// germ_evolution and boss_level.
	/// </summary>
	private void setLevelInfo(int stageId, int sizeLevel, int speedLevel, int attackLevel, int scoreLevel) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from STAGE where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE STAGE SET size_level="+sizeLevel+", speed_level="+speedLevel+", attack_level="+attackLevel+", score_level="+scoreLevel+" where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO STAGE (id, sps, size_level, speed_level, attack_level, score_level, eat, germ_evolution, boss_level) VALUES (" +
						stageId + ", 0, " + sizeLevel + ", " + speedLevel + ", " + attackLevel + ", " + scoreLevel + ", 0, 0, 0);";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Same count-then-write pattern, touching only the eat column of an existing row.
	/// </summary>
	private void setEatCount(int stageId, int eat) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from STAGE where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE STAGE SET eat="+eat+" where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO STAGE (id, sps, size_level, speed_level, attack_level, score_level, eat, germ_evolution, boss_level) VALUES (" +
						stageId + ", 0, 0, 0, 0, 0, " + eat + ", 0, 0);";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Same pattern for boss_level; a new row gets zeros everywhere except this level.
	/// </summary>
	private void setBossLevel(int stageId, int level) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from STAGE where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE STAGE SET boss_level="+level+" where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO STAGE (id, sps, size_level, speed_level, attack_level, score_level, eat, germ_evolution, boss_level) VALUES (" +
						stageId + ", 0, 0, 0, 0, 0, 0, 0, " + level + ");";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// saveToDB passes an int, which is widened to float here, and the SQL uses the float's default
	/// string form.
	/// </summary>
	private void setGermEvolution(int stageId, float germEvolution) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from STAGE where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE STAGE SET germ_evolution="+germEvolution+" where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO STAGE (id, sps, size_level, speed_level, attack_level, score_level, eat, germ_evolution) VALUES (" +
						stageId + ", 0, 0, 0, 0, 0, 0, "+germEvolution+");";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Joins the names with a trailing ';' after each one; for example, a list of A and B becomes
	/// "A;B;", and an empty list becomes "". This matches the split in getAbilityList.
	/// </summary>
	private void setAbilityList(int stageId, ArrayList abilityList) {
		IDbCommand dbCmd = dbConn.CreateCommand();

		// check if this stage is already saved in db
		string sqlQuery = "SELECT count(*) from ABILITY where id=" + stageId + ";";
		dbCmd.CommandText = sqlQuery;
		IDataReader reader = dbCmd.ExecuteReader();
		bool isAlreadySavedInDB = false;
		while (reader.Read()) {
			isAlreadySavedInDB = (reader.GetInt32(0) > 0);
		}
		dbCmd.Dispose();

		string abilityListStr = "";
		foreach (Ability ability in abilityList) {
			abilityListStr += ability.ToString () + ";";
		}

		dbCmd = dbConn.CreateCommand();
		if (isAlreadySavedInDB) {	// update
			sqlQuery = "UPDATE ABILITY SET ability='"+abilityListStr+"' where id="+stageId+";";
		} else {	// insert new data
			sqlQuery = "INSERT INTO ABILITY (id, ability) VALUES (" +
				       stageId + ", '" + abilityListStr + "');";
		}
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}

	/// <summary>
	/// Removes every STAGE row and leaves ABILITY untouched, so stage getters return 0 until the
	/// next save inserts the rows again.
	/// </summary>
	private void deleteAllStageInfo() {
		IDbCommand dbCmd = dbConn.CreateCommand();
		string sqlQuery = "DELETE FROM STAGE;";
		dbCmd.Dispose();
		dbCmd = dbConn.CreateCommand();
		dbCmd.CommandText = sqlQuery;
		dbCmd.ExecuteNonQuery();
		dbCmd.Dispose();
	}
}
