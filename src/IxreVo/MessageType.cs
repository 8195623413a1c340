/*
 * Classifies a message as none, an error or a validation message.
 */
namespace IxreVo
{
    public enum MessageType
    {
        None,
        ErrorMessage,
        ValidationMessage
    }
}
