using System;

namespace IxreVo
{
    /// <summary>
    /// Event data for a list popup; the constructor stores its arguments as given, without
    /// validation, and every property stays settable afterwards.
    /// </summary>
    public class PopListEventArgs : EventArgs
    {
        public PopListEventArgs(PopListAction action, int result, EventArgs orig)
        {
            Action = action;
            Result = result;
            // May be null; kept so handlers can reach the event that triggered the popup outcome.
            OriginalEventArgs = orig;
        }

        /// <summary>
        /// Gets or sets the popup action.
        /// </summary>
        public PopListAction Action { get; set; }
        /// <summary>
        /// Gets or sets the result of the popup.
        /// </summary>
        public int Result { get; set; }
        /// <summary>
        /// Gets or sets the original event arguments.
        /// </summary>
        public EventArgs OriginalEventArgs { get; set; }
    }
}
