/*
 * Adds a drop-down to an E2Field. A tap on entryDrop runs DropEvent if it had subscribers at load,
 * or else DropFunction. DropFunction works out the combo type from the column name or the
 * FieldValue binding path, fetches that type's options from the page service, stores them in the
 * AppData binding context and shows them in a PopListView popup. The popup's handler completes a
 * task the method awaits. On Save, the chosen row's first-key value becomes FieldValue, and the
 * completed and unfocused handlers run as if the value had been typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;

namespace IxreVo
{
    //Connects to the popList (PopListView.xaml.cs) embedded and displays the respectred list of items
    //   based on the type of the field
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class E2MFGField : E2Field
    {
        public string ColumnName { get; set; }
        public string TableName { get; set; }
        public event Action DropEvent;
        /// <summary>
        /// Backing field for DropDown; the setter also shows or hides entryDrop, so the drop button
        /// follows the flag.
        /// </summary>
        private bool _dropDown;
        public bool DropDown
        {
            get => _dropDown;
            set { _dropDown = value; entryDrop.IsVisible = value; }
        }

        /// <summary>
        /// Reads and writes the entry's text directly, without going through FieldValue or its
        /// binding.
        /// </summary>
        public string ValueText 
        {
            get => ValueEntry.Text;
            set { ValueEntry.Text = value; }
        }

        // What type of data is this combo box supposed to represent (ie Order Priority)?
        public E2ComboType ComboType { get; set; } = E2ComboType.Unspecified;

        /// <summary>
        /// Sets colours and fonts once at creation; ViewLifecycleEffect_OnLoaded applies the fonts
        /// and entry colour again on each load.
        /// </summary>
        public E2MFGField() : base()
        {
            // Do this every time a new combobox is created so that every instance has the values its supposed to have
            //  without having to edit the view code
            this.ValueBackgroundColor = Color.WhiteSmoke;
            this.ValueEntry.InputTransparent = false;
            ValueEntry.BackgroundColor = this.ValueBackgroundColor;
            BackgroundColor = ValueBackgroundColor;
            Label.BackgroundColor = this.LabelBackgroundColor;
            Label.FontName = LabelFont;
            Label.FontSize = LabelFontSize;
        }

        /// <summary>
        /// async void, so the tap command does not wait for it; exceptions inside are caught below
        /// and shown through HandleError.
        /// </summary>
        private async void DropFunction()
        {
            // Makes the field ignore input while the lookup and popup run, so a second tap cannot
            // open a second popup.
            this.InputTransparent = true;
            try
            {
                // Assumes the Tableschema generated to be unchanged
                // This establishes a relationship to the defined ComboEnums
                if (this.ComboType == E2ComboType.Unspecified && ColumnName != "" && ColumnName != null)
                {
                    // Uses the first grid header and its first table; the column whose Key equals
                    // ColumnName supplies the combo type.
                    GridColumn col = ((AppData)BindingContext).GridHeaders.First().Value.GridTables[0].GridColumns.Find(x => x.Key == ColumnName);
                    ComboType = col.ComboType;
                }
                else if(this.ComboType == E2ComboType.Unspecified && this.GetBinding(E2Field.FieldValueProperty) != null)
                {                
                    Binding bind = this.GetBinding(E2Field.FieldValueProperty);
                    // Takes the column key from an indexer binding path: for "Row[Priority]" the
                    // lookbehind skips "Row[" and matches "Priority]", and the Replace below
                    // leaves "Priority".
                    Regex rx = new Regex(@"(?<=\w+\[).+\]"); 
                    Match m = rx.Match(bind.Path);
                    var columnKey = m.Value.Replace("]", "");
                    GridColumn col = ((AppData)BindingContext).GridHeaders.First().Value.GridTables[0].GridColumns.Find(x => x.Key == columnKey);
                    ComboType = col.ComboType;
                }
                //  This is setting the ability to drop down out of the extended GridColumn you use to
                //  initialize the component
                // Do a webservice request (lists the options in the Drop list that flips up)
                if (ComboType != E2ComboType.Unspecified)
                {
                    var service = ((NavigationScreen)((NavigationPage)Application.Current.MainPage).RootPage).Service;
                    var enums = await service.GetEnums();
                    string comboTypeString = ComboType.ToString();
                    // First throws when no enum has this name, and the catch reports it; since the
                    // key equals comboTypeString, comboString is that same text.
                    KeyValuePair<string, int> info = enums.First(x => x.Key == comboTypeString);
                    string comboString =info.Key;
                    var respDict = await service.GetDropdownData(comboString, "");
                    // The response's "data" object maps ids to rows; only the rows are kept, in
                    // order, and the distinct column keys across all rows form the metadata list.
                    var dropDownData = ((JObject)respDict["data"]).ToObject<Dictionary<String, MFGCustomDict>>();
                    List<MFGCustomDict> dropDownDataList = dropDownData.Values.ToList();
                    List<String> dropDownDataKeys = dropDownDataList
                                                    .SelectMany(x => x.Keys).Distinct().ToList();

                    ((AppData)BindingContext).PopupData = dropDownDataList;
                    ((AppData)BindingContext).PopupMetaData = dropDownDataKeys;
                    // Title example: a combo named "Order_Priority" gives Languages.SelectA
                    // followed by "Order Priority".
                    var popList = new PopListView(BindingContext, "dynamic", Languages.SelectA + comboString.Replace("_", " "), "");
                    // The first distinct key is the property the list matches on and, on Save, the
                    // value written back to FieldValue.
                    popList.MatchProperty = dropDownDataKeys[0];
                    var listPopup = new PopupDialog<PopListEventArgs>(popList);
                    // The popup reports its outcome through this handler, which completes the task
                    // awaited below.
                    popList.ActionEventHandler += (resultArgs, origArgs) =>
                    {
                        this.InputTransparent = true;
                        listPopup.PageClosedTaskCompletionSource.SetResult((PopListEventArgs)resultArgs);
                        this.InputTransparent = false;
                    };
                    await PopupNavigation.Instance.PushAsync(listPopup, true);
                    var result = await listPopup.PageClosedTask;
                    // The popup is closed through the root page once the result arrives, whatever
                    // the action was.
                    await ((NavigationScreen)((NavigationPage)Application.Current.MainPage).RootPage).PopPopup();
                    if (result?.Action == PopListAction.Save)
                    {
                        // result.Result indexes dropDownDataList, the same list and order the
                        // popup received through PopupData.
                        this.FieldValue = Convert.ToString(dropDownDataList[result.Result][dropDownDataKeys[0]]);
                        // Runs the completed and unfocused handlers so the chosen value is
                        // processed like typed input.
                        this.ValueEntry_Completed(this, new EventArgs());
                        this.ValueEntry_Unfocused(this, new FocusEventArgs(this, false));
                    }
                }
            }
            catch (Exception error)
            {
                await ((NavigationScreen)((NavigationPage)Application.Current.MainPage).RootPage).HandleError(error.Message, ex: error);
            }
            // Re-enabled whatever the combo type, and after a failed lookup too.
            this.InputTransparent = false;
        }

        /// <summary>
        /// Setting DropDown also resolves ComboType, here from table 2 of the "Order_Materials"
        /// header rather than the first header used by DropFunction; every other property name goes
        /// to the base.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == "DropDown")
            {
                if (ColumnName != "")
                {
                    GridColumn col = ((AppData)BindingContext).GridHeaders["Order_Materials"]
                        .GridTables[2].GridColumns.Find(x => x.Key == ColumnName);
                    ComboType = col.ComboType;
                }
                else
                {
                    // With no column name, the key comes from the FieldValue binding path, parsed
                    // as in DropFunction.
                    Binding bind = this.GetBinding(E2Field.FieldValueProperty);
                    if (bind != null)
                    {
                        Regex rx = new Regex(@"(?<=\w+\[).+\]");
                        Match m = rx.Match(bind.Path);
                        var columnKey = m.Value.Replace("]", "");
                        GridColumn col = ((AppData)BindingContext).GridHeaders["Order_Materials"]
                            .GridTables[2].GridColumns.Find(x => x.Key == columnKey);
                        ComboType = col.ComboType;
                    }
                }
            }
            else
            {
                base.OnPropertyChanged(propertyName);
            }
        }
        /// <summary>
        /// Runs on each load, so styling and the drop command are rebuilt every time.
        /// </summary>
        protected override void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e)
        {
            this.ValueEntry.InputTransparent = false;
            // A disabled entry is shown light grey.
            ValueEntry.BackgroundColor = ValueEntry.IsEnabled ? this.ValueBackgroundColor : Color.LightGray;
            ValueEntry.TextColor = this.ValueTextColor;
            Label.FontName = LabelFont;
            Label.FontSize = LabelFontSize;
            if (DropEvent != null)
            {
                // Command wraps the delegate as it is at load time; handlers added to DropEvent
                // later are not included until the next load.
                DropCommand = new Command(DropEvent);
            }
            else
            {
                DropCommand = new Command(DropFunction);
            }
            // The recognizer of an earlier load is replaced, so one tap runs the drop once.
            this.entryDrop.GestureRecognizers.Clear();
            this.entryDrop.GestureRecognizers.Add(new TapGestureRecognizer { Command = DropCommand});
        }
    }
}
