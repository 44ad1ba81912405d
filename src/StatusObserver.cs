/// <summary>
/// PlayerController registers through StatusController.addObserver and reapplies its stats in
/// onStatusChanged.
/// </summary>
public interface StatusObserver {
    void onStatusChanged(int stageId, Status status);
}
