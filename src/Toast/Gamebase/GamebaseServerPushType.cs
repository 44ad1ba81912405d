using UnityEngine;

namespace Toast.Gamebase
{
    /// <summary>
    /// A class that holds the type of the message received from the server.
    /// </summary>
    public class GamebaseServerPushType
    {
        /// <summary>
        /// A type that represents the kickout on server.
        /// </summary>
        public const string APP_KICKOUT = "appKickout";
    }
}
