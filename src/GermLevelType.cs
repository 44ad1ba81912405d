/// <summary>
/// The indices that StageController.getPlayerGermLevel takes.
/// </summary>
public class GermLevelType {
    public const int SIZE = 0;
    public const int SPEED = 1;
    public const int ATTACK = 2;
    public const int SCORE = 3;
}
