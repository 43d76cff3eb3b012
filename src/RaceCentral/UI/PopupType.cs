using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// Different types of popups
    /// </summary>
    public enum PopupType
    {
        /// <summary>
        /// Information
        /// </summary>
        Information,
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Question
        /// </summary>
        Question
    }
}
