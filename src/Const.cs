/// <summary>
/// Game-wide switches and the factors that turn germ stats into world units and forces.
/// </summary>
public class Const {
    // Test mode unlocks and upgrades for free; it stays off in the game.
    public const bool TEST = false;
    public const string ABILITY_SPRITE_PATH = "AbilityIcon";

    // A germ of size 1 is 0.3 units wide; a speed of 1 moves 1 unit per second.
    public const float SIZE_CORRECTION = 0.3f;
    public const float SPEED_CORRECTION = 1f;
    public const float FORCE_CORRECTION = 0.3f;
    public const float ITEM_SIZE_CORRECTION = 0.15f;
    public const float BOSS_TOUCH_DAMAGE_CORRECTION = 0.5f;
    public const float WALL_BOUNCE_FORCE = 2f;
    public const float OVULATION_REGIST_FORCE = 3f;
}
