using UnityEngine;

namespace Toast.Gamebase
{
    /// <summary>
    /// A class that holds the screen orientation constant.
    /// </summary>
    public class GamebaseScreenOrientation
    {
        /// <summary>
        /// orientation unspecified.
        /// </summary>
        public const int UNSPECIFIED = 0x00000000;
        /// <summary>
        /// portrait orientation
        /// </summary>
        public const int PORTRAIT = 0x00000001;
        /// <summary>
        /// lanscape orientation (same as <see cref="LANDSCAPE_RIGHT"/>)
        /// </summary>
        public const int LANDSCAPE = 0x00000004;
        /// <summary>
        /// lanscape orientation
        /// </summary>
        public const int LANDSCAPE_RIGHT = 0x00000004;
        /// <summary>
        /// reverse lanscape orientation (same as <see cref="LANDSCAPE_LEFT"/>)
        /// </summary>
        public const int LANDSCAPE_REVERSE = 0x00000008;
        /// <summary>
        /// reverse lanscape orientation
        /// </summary>
        public const int LANDSCAPE_LEFT = 0x00000008;
    }
}
