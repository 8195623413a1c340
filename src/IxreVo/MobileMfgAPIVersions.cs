namespace IxreVo
{
    /// <summary>
    /// The versions of the mobile API this app speaks, oldest first; the last one is the newest.
    /// </summary>
    public enum MobileMfgAPIVersions
    {
        V0,
        V1
    }
}
