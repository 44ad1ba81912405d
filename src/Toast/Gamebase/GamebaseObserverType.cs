using UnityEngine;

namespace Toast.Gamebase
{
    /// <summary>
    /// Observer type constants.
    /// </summary>
    public class GamebaseObserverType
    {
        /// <summary>
        /// Launching
        /// </summary>
        public const string LAUNCHING = "launching";
        /// <summary>
        /// Network connected
        /// </summary>
        public const string NETWORK = "network";
        /// <summary>
        /// Heartbeat
        /// </summary>
        public const string HEARTBEAT = "heartbeat";
    }
}
