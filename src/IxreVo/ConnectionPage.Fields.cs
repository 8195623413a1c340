/*
 * Declares the page's named controls as fields of the partial class, so its other parts can use
 * them. Each stays null until InitializeComponent assigns it.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// The named elements that ConnectionPage's InitializeComponent builds.
    /// </summary>
    public partial class ConnectionPage
    {
        DataTemplate templateOption, templateSelection;
        Xamarin.Forms.ActivityIndicator ActivityIndicator;
        SVG LangIcon, AppLogo;
        StackLayout LangStack, DetailedFields;
        ViewButton LangOptions;
        Button ShowHideFields;
        Label CompanyHeader, ServerHeader, DatabaseHeader, TerminalHeader, UserNameHeader, PasswordHeader;
        SfListView listView;
        LabelButton Undo, Minus, Plus, Login, Scanner;
        /// <summary>
        /// These are the page's input controls, separate from the AppData properties with the same
        /// names.
        /// </summary>
        E2MFGField Server, Terminal, UserName, Password;
        EntryNoKeyboardCross EntryNoKeyboard;
        Frame DatabaseFrame, MainFrame;
        CircleSVGImageButton About;
        Grid TotalGrid;
        BoxView ScreenDimmer;
        PopupEULA Eula;
    }
}
