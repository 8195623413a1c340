using System.Collections.Generic;

namespace IxreVo
{
    /// <summary>
    /// A question the server asks before it goes on; the answer goes back as a PromptAnswer.
    /// </summary>
    public class Prompt
    {
        public int PromptID { get; set; }
        public string Message { get; set; }
        public List<PromptResponse> Responses { get; set; }
    }

    public class PromptResponse
    {
        public string ResponseText { get; set; }
        public int ResponseID { get; set; }
    }
}
