// Stand-in for the Gamebase sign-in and billing service (namespace Toast.Gamebase). No server is
// reached: initialization succeeds with launching status 200; a login with the last provider
// fails, since none was made here; a login with a named provider succeeds with a new user id.
// A purchase answers unpaid; only a test's own call to Purchase.AnswerPaidForTest makes it pay.
using System;

namespace Toast.Gamebase
{
    public class GamebaseError
    {
        public int code;
        public string message;
        public override string ToString() { return code + " " + message; }
    }

    public class LaunchingStatus { public int code; public string message; }
    public class Launching { public LaunchingStatus status = new LaunchingStatus(); }
    public class LaunchingInfo { public Launching launching = new Launching(); }
    public class Member { public string userId; }
    public class AuthToken { public Member member = new Member(); }
    public class PurchasableReceipt { public long itemSeq; }

    public static class Gamebase
    {
        static string lastProvider;

        public static bool IsSuccess(GamebaseError error) { return error == null; }

        public static void Initialize(Action<LaunchingInfo, GamebaseError> callback)
        {
            LaunchingInfo info = new LaunchingInfo();
            info.launching.status.code = 200;
            callback(info, null);
        }

        public static void LoginForLastLoggedInProvider(Action<AuthToken, GamebaseError> callback)
        {
            if (lastProvider == null) { callback(null, new GamebaseError { code = 3, message = "no provider was logged in before" }); return; }
            Login(lastProvider, callback);
        }

        public static void Login(string providerName, Action<AuthToken, GamebaseError> callback)
        {
            lastProvider = providerName;
            AuthToken token = new AuthToken();
            token.member.userId = Guid.NewGuid().ToString("N");
            callback(token, null);
        }

        public static class Purchase
        {
            static bool paid;

            /// <summary>For a test only: the next purchases answer paid (or unpaid again).</summary>
            public static void AnswerPaidForTest(bool answerPaid) { paid = answerPaid; }

            public static void RequestPurchase(long itemSeq, Action<PurchasableReceipt, GamebaseError> callback)
            {
                if (paid) callback(new PurchasableReceipt { itemSeq = itemSeq }, null);
                else callback(null, new GamebaseError { code = 4001, message = "not paid" });
            }
        }
    }
}
