/*
 * Builds a token-based message from a base int and any number of arguments. Each argument first
 * gets a "{n}" placeholder queued as a string, unless a nested message is skipped under
 * ConcatenateNested. The argument's value then goes into the queue for its kind, and its kind is
 * recorded in types. As a result, types lists every queued item in order across all queues.
 */
using System;
using System.Collections.Generic;

namespace IxreVo
{
    [Serializable]
    public class ResourceMessage
    {
        public bool ConcatenateNested;

        public List<DataType> types;
        public Queue<string> strings;
        public Queue<int> ints;
        public Queue<decimal> decimals;
        public Queue<int> resources;
        public Queue<ResourceMessage> nestedResources;

        /// <summary>
        /// Counts placeholders issued so far, so the first argument gets "{0}", the second "{1}".
        /// </summary>
        int tokenCount;

        /// <summary>
        /// E2 BaseMessage is an int
        /// </summary>
        public int BaseMessage { get; set; }

        public ResourceMessage()
        {

        }

        /// <summary>
        /// The first element is taken as the base message; an empty array fails on data[0].
        /// </summary>
        public ResourceMessage(params object[] data)
        {
            Initialize(new List<object>(data));
        }

        /// <summary>
        /// The queues are created only here, so an instance from the parameterless constructor has
        /// null queues and Add on it throws.
        /// </summary>
        protected void Initialize(List<object> data)
        {
            types = new List<DataType>();
            strings = new Queue<string>();
            ints = new Queue<int>();
            decimals = new Queue<decimal>();
            resources = new Queue<int>();
            nestedResources = new Queue<ResourceMessage>();

            // Unboxes to int, so a boxed long or short as the first element throws
            // InvalidCastException; it is then removed so only the real arguments are added.
            BaseMessage = (int)data[0];
            data.RemoveAt(0);

            foreach (var element in data)
            {
                Add(element);
            }
        }

        /// <summary>
        /// Add message with any type, if appropriate
        /// </summary>
        /// <param name="o">Message</param>
        public void Add(object o)
        {
            // A null argument throws here.
            Type type = o.GetType();
            if (ConcatenateNested && type.FullName == "E2SS80.Web.Common.ResourceMessage")
            {
                // do nothing. skip the Token
            }
            else
            {
                // For example, Add("abc") then Add(5) gives types String, String, String, Integer;
                // strings "{0}", "abc", "{1}"; ints 5.
                types.Add(DataType.StringType);
                strings.Enqueue("{" + tokenCount + "}");

                tokenCount++;
            }

            switch (type.FullName)
            {

                case "System.Int32":
                    types.Add(DataType.IntegerType);
                    ints.Enqueue((int)o);
                    break;

                case "System.Decimal":
                    types.Add(DataType.DecimalType);
                    decimals.Enqueue((decimal)o);
                    break;

                case "System.String":
                    types.Add(DataType.StringType);
                    strings.Enqueue((string)o);
                    break;

                case "E2SS80.Web.Common.resx":
                    types.Add(DataType.ResourceType);
                    resources.Enqueue((int)o);
                    break;

                case "E2SS80.Web.Common.ResourceMessage":
                    types.Add(DataType.NestedResourceType);
                    nestedResources.Enqueue((ResourceMessage)o);
                    break;

                // Types such as long or double end here, after their placeholder was already
                // queued.
                default:
                    throw new NotSupportedException("Unsupported type added to ResourceMessage");
            }
        }
    }
}
