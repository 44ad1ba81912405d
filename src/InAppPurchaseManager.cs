/*
 * Sells three reward packs through the Gamebase SDK and grants their reward time through
 * AdsManager. A purchase request first makes sure the user is logged in: RequestPurchase calls
 * LoginForLastLoggedInProvider, whose success callback calls RequestPurchase again, now past the
 * login check. If that login fails with a code other than 110 or 101, it falls back to Login with
 * the google provider, which also records the user id in DBManager before purchasing. In the
 * editor the store is skipped and the reward is granted at once, and Initialize only logs the
 * launching result.
 */
using UnityEngine;
using Toast.Gamebase;

public class InAppPurchaseManager : MonoBehaviour {
    [SerializeField]
    private ThankyouPanelController thankyouPanelController;

    /// <summary>
    /// The three ids must stay consecutive, because PurchaseSuccessed picks the reward by
    /// subtracting productId1.
    /// </summary>
    public const long productId1 = 1004325; // 1 hour
    public const long productId2 = 1004326; // 10 hour
    public const long productId3 = 1004327; // 50 hour

    /// <summary>
    /// Set by either login callback and never cleared here, so later purchases go straight to the
    /// store.
    /// </summary>
    private bool isLoggedIn = false;

    private static InAppPurchaseManager mInstance;
    public static InAppPurchaseManager instance {
        get { return mInstance; }
    }

    /// <summary>
    /// Unity constructs the component, so instance refers to the most recently constructed one.
    /// </summary>
    private InAppPurchaseManager() {
        mInstance = this;
    }

    void Start () {
        if (!Application.isEditor) {
            Initialize();
        }
    }

    public void Initialize() {
        Gamebase.Initialize((launchingInfo, error) =>
        {
            if (Gamebase.IsSuccess(error))
            {
                Debug.Log("Gamebase initialization is succeeded.");

                if (IsPlayable(launchingInfo.launching.status.code))
                {
                    Debug.Log("Playable");
                }
                else if (launchingInfo.launching.status.code == 300)
                {
                    Debug.Log(string.Format("message:{0}", launchingInfo.launching.status.message));
                }
            }
            else
            {
                Debug.Log(string.Format("Gamebase initialization is failed. error is {0}", error));
            }
        });
    }

    /// <summary>
    /// Treats any status code from 200 through 299 as playable; 200 and 299 pass, 300 does not.
    /// </summary>
    private bool IsPlayable(int status)
    {
        if (200 <= status && status < 300)
            return true;

        return false;
    }

    public void LoginForLastLoggedInProvider(long itemSeq)
    {
        Gamebase.LoginForLastLoggedInProvider((authToken, error) =>
        {
            if (Gamebase.IsSuccess(error))
            {
                Debug.Log(string.Format("Login succeeded."));
                isLoggedIn = true;

                RequestPurchase(itemSeq);
            }
            else
            {
                if (error.code == 110 || error.code == 101)
                {
                    Debug.Log(string.Format("Retry LoginForLastLoggedInProvider or notify an error message to the user. : {0}", error.message));
                }
                else
                {
                    Debug.Log("Try to login using a specifec IdP");
                    Login("google", itemSeq);
                }
            }
        });
    }

    public void Login(string providerName, long itemSeq)
    {
        Gamebase.Login(providerName, (authToken, error) =>
        {
            if (Gamebase.IsSuccess(error))
            {
                var gamebaseUserId = authToken.member.userId;
                Debug.Log(string.Format("Login succeeded. Gamebase userId is {0}", gamebaseUserId));
                isLoggedIn = true;

                DBManager.instance.setUserId(gamebaseUserId);
                RequestPurchase(itemSeq);
            }
            else
            {
                Debug.Log(string.Format("Login failed. error is {0}", error));
            }
        });
    }

    public void RequestPurchase(long itemSeq)
    {
        if (Application.isEditor) {
            PurchaseSuccessed(itemSeq);
            return;
        }

        // Both login callbacks call back into this method with the same itemSeq, so the store
        // request happens on the second pass.
        if (isLoggedIn == false) {
            LoginForLastLoggedInProvider(itemSeq);
        }
        else {
            Gamebase.Purchase.RequestPurchase(itemSeq, (purchasableReceipt, error) =>
            {
                if (Gamebase.IsSuccess(error))
                {
                    Debug.Log("Purchase succeeded.");
                    PurchaseSuccessed(itemSeq);
                }
                else if (error.code == 4002)
		        {
                    Debug.Log("User canceled purchase.");
                }
                else
                {
                    Debug.Log(string.Format("Purchase failed. error is {0}", error));
                }
            });
        }
    }

    private void PurchaseSuccessed(long itemSeq) {
        // For example, itemSeq 1004326 gives index 1, which adds 36000 to both the SPEED and SCORE
        // reward time. An id outside the three packs matches no case and adds nothing, yet still
        // shows the thank-you panel.
        long index = itemSeq - productId1;
        switch (index) {
        case 0:
            AdsManager.instance.addRewardTime(AdsCategory.SPEED, 3600f);
            AdsManager.instance.addRewardTime(AdsCategory.SCORE, 3600f);
            break;
        case 1:
            AdsManager.instance.addRewardTime(AdsCategory.SPEED, 36000f);
            AdsManager.instance.addRewardTime(AdsCategory.SCORE, 36000f);
            break;
        case 2:
            AdsManager.instance.addRewardTime(AdsCategory.SPEED, 180000f);
            AdsManager.instance.addRewardTime(AdsCategory.SCORE, 180000f);
            break;
        }
        thankyouPanelController.show();
    }
}
