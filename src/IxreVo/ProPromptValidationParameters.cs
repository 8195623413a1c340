using System.Collections.Generic;

namespace IxreVo
{
    public class ProPromptValidationParameters
    {
        public ProPromptType proPromptType;
        public List<string> options = null;
        public Dictionary<string, int> responseIDs = null;

        /// <summary>
        /// Options and response IDs default to null, so callers must check for null before use; the
        /// response ID map may be missing keys present in options.
        /// </summary>
        public ProPromptValidationParameters(ProPromptType param1, List<string> param2 = null, Dictionary<string, int> param3 = null)
        {
            proPromptType = param1;
            options = param2;
            responseIDs = param3;
        }
    }
}
