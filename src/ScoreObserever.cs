/// <summary>
/// Callbacks for changes to the score, a stage's sps and the magnification.
/// </summary>
public interface ScoreObserever {
    void onScoreChanged(float score);
    void onSpsChanged(int stage, float sps);
    void onMagnificationChanged();
}
