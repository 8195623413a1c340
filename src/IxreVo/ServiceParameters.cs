using System.Collections.Generic;
using Newtonsoft.Json;

namespace IxreVo
{
    /// <summary>
    /// Every value except Controller and Function is stored as JSON text, so the receiving side has
    /// to deserialize each one.
    /// </summary>
    public class ServiceParameters
    {
        public Dictionary<string, string> ParameterCollection = new Dictionary<string, string>();

        public ServiceParameters()
        {
        }

        public ServiceParameters(string controller, string functionName)
        {
            // Add on the dictionary throws if the same key is added twice, including a later Add
            // of "Controller" or "Function".
            ParameterCollection.Add("Controller", controller);
            ParameterCollection.Add("Function", functionName);
        }

        /// <summary>
        /// Yep. It's that easy. Add any object directly.
        /// </summary>
        /// <param name="key">Parameter Key to be consumed in Web</param>
        /// <param name="value">Any kind of parameter you can imagine. As long as it can be consumed in web.</param>
        public void Add(string key, object value)
        {
            // A string value is stored with its quotes, so "abc" becomes "\"abc\"".
            this.ParameterCollection.Add(key, JsonConvert.SerializeObject(value));
        }
    }
}
