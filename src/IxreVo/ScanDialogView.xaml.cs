using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanDialogView : ContentView, IScanResultHandler
    {
        private bool showManualInput = false;
        private bool _scanEnabled = false;

        // Popup/screen with a barcode scanner
        public ScanDialogView(bool QR = false)
        {
            // InitializeComponent must run first: every named element used below (Cancel, Enter,
            // EntryData, Scanner, Start_Scan, etc.) is created by it and is null until then.
            this.InitializeComponent();

            // Pass the cancel on when the "Cancel" button is clicked
            Cancel.Clicked += (s, e) =>
            {
                // Turn flashlight off if needed.
                if (Scanner.IsTorchOn)
                {
                    // The torch is switched off before the cancel is passed on, so the light does
                    // not stay on after the view is dismissed.
                    Scanner.ToggleTorch();
                }

                this.CancelButtonEventHandler?.Invoke(this, e);
            };

            // Re-arrange layout sizing for when the phone is placed in landscape mode
            this.SizeChanged += Sizing;

            // Handles manual typing entries for scans
            // instead of entering the barcode from the optical scanner.
            Enter.Clicked += async (sender, args) =>
            {
                // A null Text is replaced with "" so handlers of ScanResultEventHandler always
                // receive a string, never null, from manual entry.
                if (EntryData.Text == null)
                {
                    EntryData.Text = "";
                }
                HandleScanResult(EntryData.Text);
            };

            // Handles manual typing entries for scans
            // instead of entering the barcode from the optical scanner.
            EntryData.Completed += async (sender, args) =>
            {
                if (EntryData.Text == null)
                {
                    EntryData.Text = "";
                }
                HandleScanResult(EntryData.Text);
            };

            // Hide flashlight buttons if there is no flashlight, i.e. a iPod.
            if (!DependencyService.Get<ICheckFlashlight>().hasFlashlight())
            {
                // Without a flashlight, column 1 is freed, so the start/stop buttons are moved to
                // column 1 and spanned over columns 1 and 2 to take the space.
                TorchOff.IsVisible = TorchOn.IsVisible = false;
                Grid.SetColumn(Start_Scan, 1);
                Grid.SetColumnSpan(Start_Scan, 2);
                Grid.SetColumn(Stop_Scan, 1);
                Grid.SetColumnSpan(Stop_Scan, 2);
            }
        }

        // Event handlers
        public EventHandler TorchButtonEventHandler { get; set; }
        public EventHandler BeginScanButtonEventHandler { get; set; }
        public EventHandler CancelButtonEventHandler { get; set; }
        public EventHandler ScanResultEventHandler { get; set; }

        // Booleans
        public bool ShowManualInput
        {
            get
            {
                return showManualInput;
            }
            set
            {
                if (value != showManualInput)
                {
                    showManualInput = value;
                    // The grey backdrop and the entry panel share row 0 and are shown or hidden
                    // together.
                    ColorBox.IsVisible = EntryInfo.IsVisible = showManualInput;
                    // The row heights depend on it in landscape.
                    Sizing(this, EventArgs.Empty);
                }
            }
        }

        // Whether the scanning is enabled.
        public bool ScanEnabled
        {
            get
            {
                return _scanEnabled;
            }
            set
            {
                if (_scanEnabled != value)
                {
                    _scanEnabled = value;
                    // Start_Scan and Stop_Scan sit in the same cell with Start_Scan drawn on top,
                    // so hiding Start_Scan reveals Stop_Scan while scanning.
                    Start_Scan.IsVisible = !_scanEnabled;
                }
            }
        }

        private string _instructions = "something";

        // To allow maniplulations of the text label.
        // Mostly used for the SN task as opposed to the Lot/Serial task.
        // Is generic enough that it might be useful somewhere else.
        public string Instructions
        {
            get
            {
                return _instructions;
            }
            set
            {
                if (!String.Equals(_instructions, value))
                {
                    _instructions = value;
                    // The label is only updated on a change; until the first set, the XAML text ""
                    // is shown, not the "something" held here.
                    InstructionsLabel.Text = _instructions;
                }
            }
        }

        // Puts the focus on the manual entry field.
        public void OnAppearing()
        {
            EntryData.Focus();
        }

        // Changes the layout proportions based on whether the
        // device is in landscape mode or not
        void Sizing(object sender, EventArgs args)
        {
            if (Height > Width)
            {
                // Portrait: the outer columns collapse, so only the middle three hold content, and
                // row proportions become 0.5 : 1 : 0.25 : 0.5.
                LeftColumn.Width = RightColumn.Width = 0;       //PORTRAIT mode
                TopRow.Height = BottomRow.Height = new GridLength(0.5, GridUnitType.Star);
                CameraRow.Height = GridLength.Star;
                ControlsRow.Height = new GridLength(0.25, GridUnitType.Star);
            }
            else
            {
                // Landscape: the camera gets 4 of the 5.5 row stars, leaving the top and bottom
                // rows at zero height.
                LeftColumn.Width = RightColumn.Width = GridLength.Star;    //LANDSCAPE mode
                TopRow.Height = BottomRow.Height = 0;
                CameraRow.Height = new GridLength(4, GridUnitType.Star);
                ControlsRow.Height = GridLength.Star;
                if (showManualInput)
                {
                    // With manual input shown, the landscape layout is overridden so row 0, where
                    // the entry panel sits, gets height again; rows become 1 : 1 : 0.5 : 1.
                    LeftColumn.Width = RightColumn.Width = 0;
                    TopRow.Height =
                        BottomRow.Height = new GridLength(1.0, GridUnitType.Star);
                    CameraRow.Height = new GridLength(1.0, GridUnitType.Star);
                    ControlsRow.Height = new GridLength(0.5, GridUnitType.Star);
                }
            }
        }

        private void Torch_Clicked(object sender, EventArgs e)
        {
            Scanner.ToggleTorch();
        }

        private void Scan_Clicked(object sender, EventArgs e)
        {
            if (!Scanner.IsScanning)
            {
                Scanner.StartScan();
                ScanEnabled = true;
            }
            else
            {
                Scanner.StopScan();
                ScanEnabled = false;
            }
        }

        public void HandleScanResult(string result)
        {
            if (Scanner.IsTorchOn)
            {
                Scanner.ToggleTorch();
            }
            // The scanned text is passed as the event sender and not inside the EventArgs;
            // subscribers must cast the sender to get it.
            this.ScanResultEventHandler?.Invoke(result, new EventArgs());
        }

        private void Scanner_ScanCompleted(object sender, ScanCompletedEventArgs e)
        {
            HandleScanResult(e.Result);
        }
    }
}
