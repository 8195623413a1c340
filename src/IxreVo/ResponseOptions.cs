namespace IxreVo
{
    public enum ResponseOptions
    {
        /// <summary>
        /// ABORT is 0, so a default ResponseOptions is ABORT, not NONE. Assign NONE explicitly when
        /// it is meant.
        /// </summary>
        ABORT,  //App code wants to close without retrying
        CANCEL, //Near-duplicate of LOG_OFF
        IGNORE, //Continue with flow while ignoring what app code was trying to do
        NO,
        NONE,   //Applies when a yes/no/ok question was declined
        OK,
        RETRY,  //App code wants user to potentially try again
        YES,
        USER_INPUT
    }
}
