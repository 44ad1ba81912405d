/*
 * Keeps a UI Text showing the localized string for its key, registering with the language manager
 * on Awake and unregistering when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageTextController : MonoBehaviour, LanguageObserever
{
    [SerializeField]
    private string key;
    public void onLanguageChanged()
    {
        GetComponent<Text>().text = LanguageManager.instance.getText(key);
    }

    private void Awake()
    {
        LanguageManager.instance.addObserver(this);
    }

    private void OnDestroy()
    {
        LanguageManager.instance.removeObserver(this);
    }
}
