/*
 * Runs the inventory-adjustment edit page for one part row, with the quantity, reason and bin
 * fields and an optional part image. Each field's Validate event and the Save button go through
 * ValidateHandler. It locks the other fields and sends a Validate request for the item's server
 * row index, answering any server prompts through popup dialogs. The returned row is stored as
 * appdata.CurrentItem. Save also sets shouldProcess, so a successful validation is followed by a
 * Process request before the calling results page is searched again and this page is popped.
 * Cancel, back and home unload the adjustment on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IxreVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static IxreVo.NavigationScreen;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartAdjustorPage : ContentPage
    {
        /// <summary>
        /// Read through rootPage on every access, so it always uses whatever service the root page
        /// currently holds.
        /// </summary>
        MfgAdjustmentServiceManager Service => rootPage.Service;
        /// <summary>
        /// The first page on the main navigation stack is cast to NavigationScreen when the page is
        /// constructed; if that page is another type, the cast throws InvalidCastException.
        /// </summary>
        NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
        public AppData appdata => (AppData)this.BindingContext;

        private bool verticalOrientation = true;
        private MFGCustomDict item;
        public EventHandler ActionEventHandler { get; set; }
        /// <summary>
        /// Full-size image bytes for the full-screen view, filled either from the shared
        /// "imageBuffer" property or by the first tap's download.
        /// </summary>
        private byte[] imageArray = null;
        private bool hasImage;
        /// <summary>
        /// Once true, taps show imageArray directly and skip the repository download.
        /// </summary>
        private bool downloaded = false;
        private bool firstAppearance = true;
        public bool pageResized = false;
        public bool cancelled = false;
        /// <summary>
        /// Set only around Update_Clicked's validation; Validate reads it to decide whether to
        /// follow a successful validation with a Process request, and clears it.
        /// </summary>
        private bool shouldProcess = false;
        /// <summary>
        /// Set just before a server HasError response is turned into an exception, so
        /// Update_Clicked can tell a reported server error from a plain validation failure.
        /// </summary>
        private bool serverErrorReported = false;
        public ResultsPage CallingPage { get; set; } = null;
        /// <summary>
        /// Names looked up with FindByName in DisableEnableFields; each must match a named
        /// EditableField on the page or the lookup returns null.
        /// </summary>
        private string[] entryList = new string[] { "AdjQuantity", "Reason", "Bin" };
        public TaskCompletionSource<byte[]> CroppedImageTask;

        /// <summary>
        /// Wires the three fields' Validate events to ValidateHandler and the buttons to their
        /// handlers before applying the read-only and image state of the row.
        /// </summary>
        public PartAdjustorPage(MFGCustomDict result, ResultsPage invResultsPage)
        {
            NavigationPage.SetHasNavigationBar(this,false);
            InitializeComponent();
            item = result;
            PartNum.Text = Languages.PartNum + " " + item["Part_Number"]?.ToString();
            AdjQuantity.Validate += ValidateHandler;
            Reason.Validate += ValidateHandler;
            Bin.Validate += ValidateHandler;
            Cancel.Clicked += Cancel_Clicked;
            Save.Clicked += Update_Clicked;
            // For a read-only row the warning is shown without awaiting, Save's click handler is
            // removed so clicks do nothing, and Save is dimmed.
            if (result.ReadOnly)
            {
                Utilities.ShowPromptDialog("Warning", "Read Only.");
                Reason.ReadOnly = AdjQuantity.ReadOnly = true;
                Save.Clicked -= Update_Clicked;
                Save.ClickDisabled = true;
                Save.Opacity = .5;
            }
            // Both image views get the same URL; Sizing decides which one is visible.
            if ((bool)result["HasImage"])
            {
                hasImage = true;
                PartImage.Source = ImageSource.FromUri(new Uri((string)result["ImageUrl"]));
                PartImage2.Source = ImageSource.FromUri(new Uri((string)result["ImageUrl"]));
            }
            // Called directly with null arguments because Sizing ignores them, so image visibility
            // is set before the page first appears.
            Sizing(null,null);
        }
        /// <summary>
        /// Blocks input while ActionEventHandler is notified with an empty string as sender.
        /// </summary>
        private void Close_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            ActionEventHandler?.Invoke("", e);
            InputTransparent = false;
        }
        /// <summary>
        /// Runs on load through TryCatch. A buffer left in the application Properties under
        /// "imageBuffer" is taken and removed, so it is used only once, and it counts as already
        /// downloaded. The tap handler is attached only when the row has an image.
        /// </summary>
        private async Task HandleImage(params object[] args)
        {  
            if (hasImage)
            {
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("imageBuffer"))
                {
                    imageArray = Xamarin.Forms.Application.Current.Properties["imageBuffer"] as byte[];
                    Xamarin.Forms.Application.Current.Properties.Remove("imageBuffer");
                    downloaded = true;
                }
                await AttachFullscreenTapHandler();
            }
        }
        /// <summary>
        /// One recognizer is shared by four views, so tapping any of them opens the same
        /// full-screen view, and each tap runs through TryCatch.
        /// </summary>
        private async Task AttachFullscreenTapHandler()
        {
            TapGestureRecognizer fullscreenTap = new TapGestureRecognizer();
            fullscreenTap.Tapped += async (s, a) => {
                await rootPage.TryCatch(TappedDelegate);
            };
            ImageStack.GestureRecognizers.Add(fullscreenTap);
            PartImage.GestureRecognizers.Add(fullscreenTap);
            PartImage2.GestureRecognizers.Add(fullscreenTap);
            ExpandButton.GestureRecognizers.Add(fullscreenTap);
        }
        private async Task TappedDelegate(params object[] args)
        {
            this.InputTransparent = true;
            if (!downloaded)
            {
                ActivityIndicator.IsVisible = InputTransparent = ActivityIndicator.IsRunning = true;
                try
                {
                    imageArray = await Service.DownloadRepositoryFile<byte[]>(item["Part_Number_ID"]);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.StackTrace);
                }
                ActivityIndicator.IsVisible = InputTransparent = ActivityIndicator.IsRunning = false;
                if (imageArray == null || imageArray.Length == 0)
                {
                    await Utilities.ShowPromptDialog(Languages.Error, Languages.RepositoryError);
                    return;
                }
                else
                {
                    downloaded = true;
                }
            }
            // The popup closes when the full-screen view itself is tapped: the tap completes
            // PageClosedTaskCompletionSource, the awaited PageClosedTask resumes, and the root
            // page pops the popup.
            FullScreenImageView fullscreen = new FullScreenImageView(imageArray);
            PopupDialog<string> popup = new PopupDialog<string>(fullscreen, true);
            fullscreen.PageTappedHandler += (str, obj) =>
            {
                popup.PageClosedTaskCompletionSource.SetResult("");
            };
            await PopupNavigation.Instance.PushAsync(popup, true);
            await popup.PageClosedTask;
            await rootPage.PopPopup();
            this.InputTransparent = false;
        }
        private void LoadEntryData(MFGCustomDict result)
        {
            
        }
        /// <summary>
        /// Acts only for CustomEntry senders. It sets IsEnabled on every listed field except the
        /// sender, and shows Save at full opacity only if at least one field reports changed. It is
        /// called with false before validation and true afterwards, so other fields stay locked
        /// during the server round-trip.
        /// </summary>
        private void DisableEnableFields(object sender, bool enabled)
        {
            if (sender is CustomEntry)
            {
                Save.Opacity = .5;
                var anyChanged = false;
                foreach(var fieldName in entryList)
                {
                    var editableField = this.FindByName<EditableField>(fieldName);
                    anyChanged |= editableField.changed;
                    if((CustomEntry)sender != editableField.field)
                    {
                        editableField.field.IsEnabled = enabled;
                    }
                }
                Save.Opacity = anyChanged ? 1 : .5;
            }
        }
        /// <summary>
        /// Serves the three fields' Validate events and Update_Clicked, which passes Save as
        /// sender; fields are re-enabled after TryCatch returns, whatever the validation result.
        /// </summary>
        private async Task<bool> ValidateHandler(object sender, EventArgs a)
        {
            var isValid = await rootPage.TryCatch(ValidateHandlerDelegate,sender,a);
            DisableEnableFields(sender, true);
            return isValid;
        }
        /// <summary>
        /// TryCatch passes the original arguments through the params array, with the sender at
        /// index 0 and the EventArgs at index 1.
        /// </summary>
        private async Task<bool> ValidateHandlerDelegate(params object[] args)
        {
            var sender = args[0];
            var a = (EventArgs)args[1];
            DisableEnableFields(sender, false);
            ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = true;
            var field = string.Empty;
            var proposedValue = string.Empty;
            var selectedIndex = -1;
            var isRowValidation = false;
            // Save triggers a row validation with an empty field name; an E2MFGField sends its
            // Data as the field name and its FieldValue; any other sender leaves both empty.
            if (sender == Save)
            {
                isRowValidation = true;
                proposedValue = "dummy";
            }
            else if(sender is E2MFGField)
            {
                field = (string)((E2MFGField)sender).Data;
                proposedValue = ((E2MFGField)sender).FieldValue;
            }
            // The row index comes from the dictionary given at construction, not from CurrentItem,
            // so every request targets the same server row.
            selectedIndex = Convert.ToInt32(item["ServerRowIndex"]);
            var response = await Validate(isRowValidation, field, proposedValue, selectedIndex);
            ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = false;
            return response;
        }
        /// <summary>
        /// Returns false for a null response, shows a dialog and returns false for a validation
        /// message or empty GridData, and throws on a server error so TryCatch reports it.
        /// Otherwise the returned row replaces CurrentItem. HeaderTable is always sent as 0.
        /// </summary>
        private async Task<bool> Validate(bool isRowValidation, string field, dynamic proposedValue, int selectedIndex, dynamic proPromptResponse = null)
        {
            bool result = false;
            var appdata = (AppData)this.BindingContext;
            Dictionary<string, dynamic> ValidationParameters = new Dictionary<string, dynamic>();
            ValidationParameters.Add("Field", field);
            ValidationParameters.Add("IsRowValidation", isRowValidation);
            ValidationParameters.Add("RowIndex", selectedIndex);
            ValidationParameters.Add("HeaderTable", 0);
            ValidationParameters.Add("ProposedValue", proposedValue);
            var response = await rootPage.TryCatch<ServerResponse<MFGCustomDict>>(Service.Validate<ServerResponse<MFGCustomDict>>, ValidationParameters);
            List<MFGCustomDict> newList = new List<MFGCustomDict>();
            List<MFGCustomDict> metaGridData = new List<MFGCustomDict>();
            MFGCustomDict newCurrent = appdata.CurrentItem;
            string error = string.Empty;
            // A null response means TryCatch produced no result, so false is returned without
            // showing a dialog here.
            if (response == null) { return false; }
            if (response.HasPrompts)
            {
                // HandlePrompts writes promptAnswers into this same ValidationParameters
                // dictionary, so the answers stay in it for the later Process call.
                response = await HandlePrompts(response, Service.Validate<ServerResponse<MFGCustomDict>>, ValidationParameters);
                if (response == null) { return false; }
            }
            if (response.HasError)
            {
                serverErrorReported = true;
                throw new Exception(response.ErrorMessage);
            }
            if (response.ValidationMessage != null || (response.GridData != null && response.GridData.Count == 0))
            {
                await Utilities.ShowPromptDialog("Error", response.ValidationMessage);
                return false;
            }
            else
            {
                // Data is a JObject whose "json" property holds a string, which is itself a JSON
                // object keyed per row; only its values are kept, in order. For example,
                // {"0":{...}} yields a one-item list. An empty object makes newList[0] throw
                // ArgumentOutOfRangeException.
                newList = JsonConvert.DeserializeObject<Dictionary < string, MFGCustomDict >>(((JObject)response.Data)["json"].ToObject<string>()).Values.
                    ToList();
                // Extra info from appdata is merged into the new rows before the first row becomes
                // current.
                MfgAdjustmentServiceManager.AddAdditionalInfo(appdata, newList, appdata.AdditionalInfo);
                newCurrent = newList[0];
                result = true;
                // The adjusted quantity starts equal to the server's stocking quantity on the row
                // stored as CurrentItem.
                newCurrent["Adjusted_Quantity"] = newCurrent["Stocking_Quantity"];
                appdata.CurrentItem = newCurrent;
                // Process reuses ValidationParameters unchanged, including any prompt answers
                // collected during validation, and applies the same null, prompt, error and
                // validation-message checks.
                if (shouldProcess)
                {
                    shouldProcess = false;
                    response = await rootPage.TryCatch<ServerResponse<MFGCustomDict>>(Service.Process<ServerResponse<MFGCustomDict>>, ValidationParameters);
                    if (response == null) { return false; }
                    if (response.HasPrompts)
                    {
                        response = await HandlePrompts(response, Service.Process<ServerResponse<MFGCustomDict>>, ValidationParameters);
                        if (response == null) { return false; }
                    }
                    if (response.HasError)
                    {
                        serverErrorReported = true;
                        throw new Exception(response.ErrorMessage);
                    }
                    if (response.ValidationMessage != null || (response.GridData != null && response.GridData.Count == 0))
                    {
                        await Utilities.ShowPromptDialog("Error", response.ValidationMessage);
                        return false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The Close button maps to YES and the Cancel button to NO; the popup is removed through
        /// PopupNavigation directly.
        /// </summary>
        private async Task<string> YesNoPrompt(ServerResponse<MFGCustomDict> response)
        {
            var gridPrompt = new MessageDialog(response.Prompt.Message, Languages.ResponseOptions_NO, Languages.ResponseOptions_YES,
                MessageDialog.DialogType.OkayCancel);
            // In landscape the dialog is limited to half the page width; for example, an 800 by
            // 400 page gives a 400-wide dialog.
            if (this.Width > this.Height) { gridPrompt.Content.WidthRequest = this.Width / 2; }
            var popup = new PopupDialog<string>(gridPrompt);
            gridPrompt.CloseButtonEventHandler += delegate (object sender, EventArgs obj)
            {
                this.InputTransparent = true;
                popup.PageClosedTaskCompletionSource.SetResult(Languages.ResponseOptions_YES);
                this.InputTransparent = false;
            };
            gridPrompt.CancelButtonEventHandler += delegate (object sender, EventArgs obj)
            {
                this.InputTransparent = true;
                popup.PageClosedTaskCompletionSource.SetResult(Languages.ResponseOptions_NO);
                this.InputTransparent = false;
            };
            await PopupNavigation.Instance.PushAsync(popup, true);
            string promptResponse = await popup.PageClosedTask;
            await PopupNavigation.Instance.PopAsync(true);
            return promptResponse;
        }
        /// <summary>
        /// Only the first two responses are used. The Close button returns Responses[0] and the
        /// Cancel button returns Responses[1], and the returned text is matched back to its
        /// response in HandlePrompts.
        /// </summary>
        public async Task<string> GenericPrompt(Prompt prompt)
        {
            string promptMsg = prompt.Message;
            string response0 = prompt.Responses[0].ResponseText;
            string response1 = prompt.Responses[1].ResponseText;
            var gridPrompt = new MessageDialog(promptMsg, response1, response0,
                MessageDialog.DialogType.OkayCancel);
            if (this.Width > this.Height) { gridPrompt.Content.WidthRequest = this.Width / 2; }
            var popup = new PopupDialog<string>(gridPrompt);
            gridPrompt.CloseButtonEventHandler += delegate (object sender, EventArgs obj)
            {
                this.InputTransparent = true;
                popup.PageClosedTaskCompletionSource.SetResult(response0);
                this.InputTransparent = false;
            };
            gridPrompt.CancelButtonEventHandler += delegate (object sender, EventArgs obj)
            {
                this.InputTransparent = true;
                popup.PageClosedTaskCompletionSource.SetResult(response1);
                this.InputTransparent = false;
            };
            await PopupNavigation.Instance.PushAsync(popup, true);
            var promptResponse = await popup.PageClosedTask;
            await PopupNavigation.Instance.PopAsync(true);
            return promptResponse;
        }
        /// <summary>
        /// Loops while the latest response has prompts: it shows the prompt, finds the response
        /// whose text was chosen, and resends with that answer. It stops on a response without
        /// prompts or on null from TryCatch. functionArgs[0] must be the caller's parameter
        /// dictionary, which is changed in place.
        /// </summary>
        public async Task<ServerResponse<T>> HandlePrompts<T>(ServerResponse<T> response, TypedRequestFunction<ServerResponse<T>> requestFunction,params object[] functionArgs)
        {
            string promptResponse = string.Empty;
            var args = (Dictionary<string, dynamic>)functionArgs[0];
            ServerResponse<T> result = response;
            while (result != null && result.HasPrompts)
            {
                promptResponse = await GenericPrompt(result.Prompt);
                var prompt = result.Prompt;
                var newAnswers = new List<PromptAnswer>();
                var chosenResponse = prompt.Responses.First(x => x.ResponseText == promptResponse);
                newAnswers.Add(new PromptAnswer(prompt.PromptID, chosenResponse.ResponseID));
                // The list is replaced on each round, so only the answer to the latest prompt is
                // sent.
                args["promptAnswers"] = newAnswers;
                result = await rootPage.TryCatch(requestFunction, args);
            }
            return result;
        }
        /// <summary>
        /// Returns "N/A" when the key is missing, the value is null or the value is an empty
        /// string, and otherwise the value's ToString; for example, {"Bin": ""} gives "N/A".
        /// </summary>
        private string NullCheck(MFGCustomDict result, string str)
        {
            if (result.ContainsKey(str))
            {
                if (result[str] == null || result[str] == "")
                {
                    return result[str] == null ? "N/A" : "N/A";
                }
                else
                {
                    return result[str].ToString();
                }
            }
            else
            {
                return "N/A";
            }
        }
        /// <summary>
        /// With an image, PartImage and the expand button are shown; without one, NoImage is shown.
        /// PartImage2 and NoImage2 are hidden in both cases.
        /// </summary>
        private void Sizing(object sender, EventArgs e)
        {
            if (hasImage)
            {
                PartImage.IsVisible = true;
                PartImage2.IsVisible = false;
                NoImage.IsVisible = NoImage2.IsVisible = false;
                ExpandButton.IsVisible = true;
            }
            else
            {
                NoImage.IsVisible = true;
                NoImage2.IsVisible = false;
                PartImage.IsVisible = PartImage2.IsVisible = false;
                ExpandButton.IsVisible = false;
            }
            if (firstAppearance)
            {
                firstAppearance = false;
            }
        }
        /// <summary>
        /// async void because it is an event handler; HandleImage runs inside TryCatch.
        /// </summary>
        private async void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e)
        {
            await rootPage.TryCatch(HandleImage);
        }
        /// <summary>
        /// Blocks input and sets shouldProcess so a successful validation continues into Process;
        /// the flag is cleared afterwards whatever happened.
        /// </summary>
        private async void Update_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            shouldProcess = true;
            var result = await ValidateHandler(sender, e);
            shouldProcess = false;
            // After a server error TryCatch has reported it; the flag is cleared and input
            // unblocked for the next save.
            if (serverErrorReported)
            {
                serverErrorReported = false;
                ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = this.InputTransparent = false;
                return;
            }
            // On success it records "actionSuccess" as "True" in the application Properties and
            // reruns CallingPage.Search before popping. CallingPage is assigned only through its
            // setter, so it must be set before a save succeeds.
            if (result)
            {
                Xamarin.Forms.Application.Current.Properties["actionSuccess"] = "True";
                await CallingPage.Search();
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
            }
            else
            {
                // This generic failure dialog follows any dialog Validate has already shown.
                await Utilities.ShowPromptDialog(Languages.Error, Languages.RowValidationFailed);
            }
            this.InputTransparent = false;
        }
        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            await UnloadInventoryAdjustment(e);
            this.InputTransparent = false;
        }
        /// <summary>
        /// Pops the page only when the server returns a response, but notifies ActionEventHandler
        /// either way.
        /// </summary>
        private async Task UnloadInventoryAdjustment(EventArgs e)
        {
            var response = await rootPage.TryCatch(Service.UnloadInventoryAdjustment);
            if (response != null)
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
            }
            ActionEventHandler?.Invoke("", e);
        }
        /// <summary>
        /// The unload result is ignored; navigation to inventory search happens either way.
        /// </summary>
        public async void Home_Clicked(object sender, System.EventArgs e)
        {   this.InputTransparent = true;
            await rootPage.TryCatch(Service.UnloadInventoryAdjustment);
            await rootPage.GoToInventorySearch();
            this.InputTransparent = false;
        }
        private void BackArrow_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            // The call is started without awaiting, so InputTransparent is cleared before the
            // unload and pop finish.
            UnloadInventoryAdjustment(e);
            InputTransparent = false;
        }
        /// <summary>
        /// Returning true stops the system back action from popping the page itself; the pop
        /// happens in UnloadInventoryAdjustment once the server responds.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            InputTransparent = true;
            UnloadInventoryAdjustment(new EventArgs());
            InputTransparent = false;
            return true;
        }
    }
}
