using System;

namespace IxreVo
{

    /// <summary>
    /// Subscribers to KeyboardHeightChanged receive a SoftwareKeyboardEventArgs each time the
    /// keyboard state changes.
    /// </summary>
    public interface ISoftwareKeyboardService
    {
        /// <summary>
        /// Check keyboard status
        /// </summary>
        bool IsKeyboardVisible { get; }

        /// <summary>
        /// Update upon keyboard status change
        /// </summary>
        event EventHandler<SoftwareKeyboardEventArgs> KeyboardHeightChanged;
	}
}
