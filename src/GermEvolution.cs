/// <summary>
/// A stage's evolution is stored as an int; NONE is the start before any evolution.
/// </summary>
public enum GermEvolution {
    NONE
}
