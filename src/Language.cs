/// <summary>
/// Stored in USER.lang as its int value, so the order must not change.
/// </summary>
public enum Language {
    ENGLISH,
    KOREAN
}
