/*
 * Plain container for server, database, credential and session token strings, with no logic of its
 * own.
 */
namespace IxreVo
{
    public class MFGSMData
    {
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SessionToken { get; set; }

    }
}
