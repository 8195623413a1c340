using System;

namespace IxreVo
{
    /// <summary>
    /// Sent by ISoftwareKeyboardService when the soft keyboard shows or hides.
    /// </summary>
    public class SoftwareKeyboardEventArgs : EventArgs
    {
    }
}
