/// <summary>
/// LanguageManager calls onLanguageChanged on each observer whenever it loads a table.
/// </summary>
public interface LanguageObserever {
    void onLanguageChanged();
}
