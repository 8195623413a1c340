/*
 * Holds a prompt type with optional option strings and a string-to-integer response ID map.
 */
using System.Collections.Generic;

namespace IxreVo
{
    public class ProPromptValidationParameters
    {
        public ProPromptType proPromptType;
        public List<string> options = null;
        public Dictionary<string, int> responseIDs = null;

        /// <summary>
        /// Omitted collections stay null; passed ones are kept by reference, not copied.
        /// </summary>
        public ProPromptValidationParameters(ProPromptType proPromptType, List<string> options = null, Dictionary<string, int> responseIDs = null)
        {
            this.proPromptType = proPromptType;
            this.options = options;
            this.responseIDs = responseIDs;
        }
    }
}
