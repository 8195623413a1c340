namespace IxreVo
{
    /// <summary>
    /// The iOS form of the keyboard-less entry: the same entry as EntryNoKeyboardAndroid.
    /// </summary>
    public class EntryNoKeyboardiOS : EntryNoKeyboardAndroid
    {
    }
}
