using System.Collections.Generic;

namespace IxreVo
{
    /// <summary>
    /// The server's answer to a validation or process call. Data is left as the JSON object the
    /// server sent (its "json" member holds the updated rows as JSON text).
    /// </summary>
    public class ServerResponse<T>
    {
        public bool HasPrompts { get; set; }
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public string ValidationMessage { get; set; }
        public List<T> GridData { get; set; }
        public Prompt Prompt { get; set; }
        public object Data { get; set; }
    }
}
