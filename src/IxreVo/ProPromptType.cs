/*
 * Enumerates four prompt kinds, valued zero to three in declaration order.
 */
namespace IxreVo
{
    public enum ProPromptType
    {
        IsSpecifyAnswerPrompt,
        IsUserCheckboxPrompt,
        IsUserInputPrompt,
        IsMessageOptionsPrompt
    }
}
