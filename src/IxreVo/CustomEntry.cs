using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// An Entry whose underline the platform leaves out when RemoveUnderline is set.
    /// </summary>
    public class CustomEntry : Entry
    {
        public bool RemoveUnderline { get; set; }
    }
}
