using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that holds the text table of the current language and tells its observers when the
/// language changes. Each language has one table in Resources/Language, in LanguageData's form.
/// </summary>
public class LanguageManager : MonoBehaviour {
    public Language currentLanguage;

    private static LanguageManager mInstance;
    public static LanguageManager instance {
        get { return mInstance; }
    }

    private bool isLoadingCompleted = false;
    private ArrayList observerList = new ArrayList();
    private Dictionary<string, string> textMap = new Dictionary<string, string>();

    private LanguageManager() {
        mInstance = this;
    }

    void Awake() {
        StartCoroutine(loadLanguage());
    }

    IEnumerator loadLanguage() {
        while (DBManager.instance.isReady() == false) {
            yield return new WaitForSeconds(0.1f);
        }

        setLanguage(DBManager.instance.getLanguage());
        isLoadingCompleted = true;
    }

    public bool isReady() {
        return isLoadingCompleted;
    }

    public Language getDefaultLanguage() {
        return Language.ENGLISH;
    }

    /// <summary>
    /// Called by the settings panel's buttons with the Language's int value. The choice is saved
    /// with the rest of the progress by DBManager.
    /// </summary>
    public void setLanguage(int lang) {
        currentLanguage = (Language)lang;
        TextAsset table = Resources.Load<TextAsset>("Language/" + currentLanguage.ToString().ToLower());
        LanguageData data = JsonUtility.FromJson<LanguageData>(table.text);

        textMap.Clear();
        foreach (LanguageItem item in data.items) {
            textMap[item.key] = item.value;
        }

        for (int i = observerList.Count - 1; i >= 0; i--) {
            ((LanguageObserever)observerList[i]).onLanguageChanged();
        }
    }

    /// <summary>
    /// A key missing from the table is shown as it is.
    /// </summary>
    public string getText(string key) {
        if (key != null && textMap.ContainsKey(key)) {
            return textMap[key];
        }
        return key;
    }

    /// <summary>
    /// An observer added after the table has loaded gets its text at once.
    /// </summary>
    public void addObserver(LanguageObserever ob) {
        observerList.Add(ob);
        if (textMap.Count > 0) {
            ob.onLanguageChanged();
        }
    }

    public void removeObserver(LanguageObserever ob) {
        observerList.Remove(ob);
    }
}
