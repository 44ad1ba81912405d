/// <summary>
/// Stored by name in the ABILITY table, so a name must not change once saved.
/// </summary>
public enum Ability {
    None,
    Rider, Gembler, Berserker, Bodybuilder, Collector, Lockon, Frozen, Buffer, Resistance, Hunter, CopperSpoon, Lasso, Dominant,
    Magnetism, Bomberman, Ghost, SilverSpoon, Agro, Fortunate, Matrix, Nemesis, Advertiser, Swoop, Radar, GroupHunting, Negotiator,
    Doppelganger, TopPredator, MagicChance, GoldSpoon, Alchemist, Combo, Sale,
    CellDivision, ArousalPotion, Anthrax, GlucoseSpray, CommaBacillus, RottenTooth, Fermentation, Spore, Penicillin, Ovulation
}
