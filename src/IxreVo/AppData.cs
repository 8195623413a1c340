/*
 * Holds one session's connection details, scanner and warehouse choices, search results and card
 * layout settings. Properties backed by fields go through Set, which raises PropertyChanged only
 * when the value really changes. The auto-properties raise nothing, so a binding to them never
 * sees later assignments. GetMFGServiceManagerData copies the connection fields into a fresh
 * object for the service calls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// The session's state, shared by every page: NavigationScreen creates it as its BindingContext
    /// and hands it on. The members that pages bind to raise PropertyChanged.
    /// </summary>
    public class AppData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string server;
        string database;
        string userName;
        string password;
        string terminal;
        string scanType;
        string warehouseCode;
        string currentCompany;
        bool isUsingExternalScanner;
        List<MFGCustomDict> invSearchResults;
        MFGCustomDict currentItem;
        /// <summary>
        /// These start at the same AppConstants defaults that MFGCustomDict falls back to, so a
        /// card looks the same whether or not an AppData is found.
        /// </summary>
        int cardSpacing = AppConstants.DefaultCardSpacing;
        int cardFontSize = AppConstants.DefaultCardFontSize;

        public string Server { get => server; set => Set(ref server, value); }
        public string Database { get => database; set => Set(ref database, value); }
        public string UserName { get => userName; set => Set(ref userName, value); }
        public string Password { get => password; set => Set(ref password, value); }
        public string Terminal { get => terminal; set => Set(ref terminal, value); }
        public string ScanType { get => scanType; set => Set(ref scanType, value); }
        public string WarehouseCode { get => warehouseCode; set => Set(ref warehouseCode, value); }
        public string CurrentCompany { get => currentCompany; set => Set(ref currentCompany, value); }
        public bool IsUsingExternalScanner { get => isUsingExternalScanner; set => Set(ref isUsingExternalScanner, value); }
        public List<MFGCustomDict> InvSearchResults { get => invSearchResults; set => Set(ref invSearchResults, value); }
        public MFGCustomDict CurrentItem { get => currentItem; set => Set(ref currentItem, value); }

        /// <summary>
        /// Card settings of the results page; MFGCustomDict rows follow them while attached.
        /// </summary>
        public int CardSpacing { get => cardSpacing; set => Set(ref cardSpacing, value); }
        public int CardFontSize { get => cardFontSize; set => Set(ref cardFontSize, value); }
        /// <summary>
        /// Plain auto-properties from here on: assigning them raises no PropertyChanged, and bound
        /// views keep their old value.
        /// </summary>
        public int ImageSize { get; set; } = 100;

        public string SSID { get; set; }
        public string SessionToken { get; set; }
        public bool allowInsecureConnection { get; set; }
        public bool HasAdjustableImages { get; set; }
        public bool NoCameraPermissions { get; set; }
        public bool LockOutOfApp { get; set; }
        public Dictionary<string, object> CurrentResult { get; set; }
        public E2ConnectionCompany SelectedCompany { get; set; }
        public Timer HeartbeatTimer { get; set; }
        public string UserWarehouseCode { get; set; }
        public string mainAreaGUID { get; set; }
        public Dictionary<string, string> AdditionalInfo { get; set; }

        public List<MFGCustomDict> PopupData { get; set; }
        public List<string> PopupMetaData { get; set; }
        public Dictionary<string, GridDataDescription> GridHeaders { get; set; }

        /// <summary>
        /// Read from the application's resources on each get. A missing "AccentColor" key makes the
        /// resource lookup throw, and a value that is not a Color fails the cast.
        /// </summary>
        public Color AccentColor => (Color)Application.Current.Resources["AccentColor"];

        /// <summary>
        /// The app's name is its assembly's name, the key of NavigationScreen.ProjectToLogoNameMap.
        /// </summary>
        public string GetAppName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        public MfgAdjustmentServiceManagerData GetMFGServiceManagerData()
        {
            // A new object on every call, holding the values as they are now. Later edits to these
            // AppData properties do not reach an object handed out earlier.
            return new MfgAdjustmentServiceManagerData
            {
                Server = Server,
                Database = Database,
                UserName = UserName,
                Password = Password,
                Terminal = Terminal,
                SessionToken = SessionToken
            };
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name. The CardSpacing
        /// setter, for example, raises "CardSpacing", which MFGCustomDict listens for.
        /// </summary>
        void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer compares lists and MFGCustomDict rows by reference. Assigning
            // the same list instance again raises nothing, even after its contents have changed.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            // The field is stored before the event fires, so handlers that read the property back
            // get the new value.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
