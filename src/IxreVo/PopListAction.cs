/*
 * Lists the actions that end a pop list: save, close or cancel, valued zero to two.
 */
namespace IxreVo
{
    public enum PopListAction
    {
        Save,
        Close,
        Cancel
    }
}
