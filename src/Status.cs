/// <summary>
/// None is no status; PlayerController scales size or speed for five, and Anorexia blocks eating.
/// </summary>
public enum Status {
    None,
    Giantization, Haste, Acumen, Glutton, Angel, Smallization, Web, Paralysis, Drunkenness, Anorexia, Devil, Arousal,
    PoisonousMushroom, ShiitakeMushroom, MatsutakeMushroom, OysterMushroom, WinterMushroom, WoodEarMushroom, KoreanGiantMushroom, TruffleMushroom
}
