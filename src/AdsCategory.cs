/// <summary>
/// The order follows AdsManager.getCategory and the reward arrays it indexes.
/// </summary>
public enum AdsCategory {
    SPEED,
    SCORE,
    SCORE_PLUS,
    RECONNECT_SCORE,
    NONE
}
