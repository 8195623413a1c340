using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A view holding one entry the user edits.
    /// </summary>
    public class EditableField : ContentView
    {
        /// <summary>
        /// Set once the user has finished a value in the field.
        /// </summary>
        public bool changed;

        /// <summary>
        /// The entry the user types into.
        /// </summary>
        public CustomEntry field;
    }
}
