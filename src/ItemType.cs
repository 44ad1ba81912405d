/// <summary>
/// Kinds of item; taking an ArousalPotion also starts the Arousal status.
/// </summary>
public enum ItemType {
    Score,
    ArousalPotion
}
