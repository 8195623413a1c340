namespace IxreVo
{
    /// <summary>
    /// The connection and login values of the inventory adjustment app, with the terminal it logs in from.
    /// </summary>
    public class MfgAdjustmentServiceManagerData : MFGSMData
    {
        public string Terminal { get; set; }
    }
}
