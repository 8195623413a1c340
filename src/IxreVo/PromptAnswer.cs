namespace IxreVo
{
    /// <summary>
    /// The response the user chose for one server prompt.
    /// </summary>
    public class PromptAnswer
    {
        public int PromptID { get; set; }
        public int ResponseID { get; set; }

        public PromptAnswer(int promptID, int responseID)
        {
            PromptID = promptID;
            ResponseID = responseID;
        }
    }
}
