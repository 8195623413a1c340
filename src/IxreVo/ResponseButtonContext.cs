/*
 * Wraps a single integer response ID supplied at construction.
 */
namespace IxreVo
{
    public class ResponseButtonContext
    {
        public int ResponseID;

        public ResponseButtonContext(int responseID)
        {
            ResponseID = responseID;
        }
    }
}
