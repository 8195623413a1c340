/*
 * Enumerates version check outcomes, and None is zero, so it is the default value.
 */
namespace IxreVo
{
    public enum MobileMfgVersionResult
    {
        None,
        Ok,
        Fail,
        Error,
        CertificateError
    }
}
