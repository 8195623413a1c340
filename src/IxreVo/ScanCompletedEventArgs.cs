/*
 * Carries the text of one finished scan, fixed when the arguments are built.
 */
using System;

namespace IxreVo
{
    public class ScanCompletedEventArgs : EventArgs
    {
        public ScanCompletedEventArgs(string result)
        {
            Result = result;
        }

        public string Result { get; }
    }
}
