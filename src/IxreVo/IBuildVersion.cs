/*
 * Declares methods returning an app version and a build version as strings.
 */
namespace IxreVo
{
    public interface IBuildVersion
    {
        string GetVersion();

        string GetBuildVersion();
    }
}
