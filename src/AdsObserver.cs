public interface AdsObserver {
    void onRewardCooldownStateChanged(AdsCategory category, bool isCoolDown);
    void onRewardRunningStateChanged(AdsCategory category, bool isRunning);
}
