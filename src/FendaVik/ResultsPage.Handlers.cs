/*
 * Handles layout and user actions for a page that shows inventory search results as cards in a
 * grid list. DynamicallyLayout picks one of eight card layouts from orientation, card direction
 * and device type. CompleteLayout then applies either the saved settings for that layout or its
 * default span count, spacing and font size. Tapping a card refetches that bin through
 * ReplaceSingleBinData, writes it back into invSearchResults and pushes a PartAdjustorPage; if the
 * fetch returns null, BackToNoResults empties the list instead. Many handlers set InputTransparent
 * true while they await and false afterwards, so taps are blocked meanwhile.
 */
using IxreVo;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FendaVik
{
    public partial class ResultsPage : ContentPage
    {
        /// <summary>
        /// Portrait means Height &gt; Width. The key set on cardControlsObject.currentLayout must
        /// be in place before CompleteLayout reads it. Passing defaultLayout as true skips any
        /// saved settings.
        /// </summary>
        public void DynamicallyLayout(bool defaultLayout=false)
        {
            if (invSearchResults != null && invSearchResults.Count > 0)
            {
                NoResults.IsVisible = false;
                // The custom scrollbar appears only above 30 results: with 31 results it shows,
                // with 30 it stays hidden.
                scrollbar.IsVisible = invSearchResults.Count > 30;
                if (invSearchResults.Count > 30)
                {
                    // When the scrollbar is shown, its range is set to -100..0 and a negative
                    // right margin extends the list 10 units past its right edge.
                    scrollbar.Minimum = -100;
                    scrollbar.Maximum = 0;
                    listView.Margin = new Thickness(0, 0, -10, 0);
                } else
                {
                    // Restores the normal margin when the scrollbar is hidden, so the list does
                    // not keep the -10 offset from an earlier, longer result set.
                    listView.Margin = new Thickness(0);
                }
                if (Height > Width)
                {
                    // Portrait orientation:

                    if (verticalCards)
                    {
                        if (isPhone)
                        {
                            // PHONE LAYOUT

                            cardControlsObject.currentLayout = CardLayoutSettings.PhonePortraitVerticalCards;
                            // Every branch passes item spacing 5. The default columns are:
                            // portrait vertical 2 phone / 3 tablet, portrait horizontal 1 / 2,
                            // landscape vertical 4 / 5, landscape horizontal 2 / 4.
                            CompleteLayout(defaultLayout, 5, 2, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                        else
                        {
                            // TABLET LAYOUT
                            cardControlsObject.currentLayout = CardLayoutSettings.TabletPortraitVerticalCards;
                            CompleteLayout(defaultLayout, 5, 3, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                    } else
                    {
                        if (isPhone)
                        {
                            // PHONE
                            cardControlsObject.currentLayout = CardLayoutSettings.PhonePortraitHorizontalCards;
                            CompleteLayout(defaultLayout, 5, 1, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                        else
                        {
                            // TABLET
                            cardControlsObject.currentLayout = CardLayoutSettings.TabletPortraitHorizontalCards;
                            CompleteLayout(defaultLayout, 5, 2, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                    }
                }
                else
                {
                    // Landscape orientation:

                    if (verticalCards)
                    {
                        if (isPhone)
                        {
                            // PHONE LAYOUT
                            cardControlsObject.currentLayout = CardLayoutSettings.PhoneLandscapeVerticalCards;
                            CompleteLayout(defaultLayout, 5, 4, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        } else
                        {
                            // TABLET LAYOUT
                            cardControlsObject.currentLayout = CardLayoutSettings.TabletLandscapeVerticalCards;
                            CompleteLayout(defaultLayout, 5, 5, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                    }
                    else
                    {
                        if (isPhone)
                        {
                            // PHONE LAYOUT
                            cardControlsObject.currentLayout = CardLayoutSettings.PhoneLandscapeHorizontalCards;
                            CompleteLayout(defaultLayout, 5, 2, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                        else
                        {
                            // TABLET LAYOUT
                            cardControlsObject.currentLayout = CardLayoutSettings.TabletLandscapeHorizontalCards;
                            CompleteLayout(defaultLayout, 5, 4, AppConstants.DefaultCardSpacing, AppConstants.DefaultCardFontSize);
                        }
                    }
                }
            }
            else
            {
                NoResults.IsVisible = true;
                scrollbar.IsVisible = false;
                // The chained assignment sets all four to false. Because of this, any busy state
                // left on by a failed fetch is cleared whenever an empty list is laid out.
                ScreenDimmer.IsVisible = ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = InputTransparent = false;
            }
        }

        /// <summary>
        /// The spacing parameter is the list's item spacing, not the card content spacing. Vertical
        /// cards use templatePortrait and horizontal cards use templateLandscape, whatever the
        /// orientation.
        /// </summary>
        void CompleteLayout(bool defaultLayout, int spacing, int defaultColumns = 2, int defaultContentSpacing = AppConstants.DefaultCardSpacing, int defaultFontSize = AppConstants.DefaultCardFontSize)
        {
            listView.ItemTemplate = (verticalCards ? templatePortrait : templateLandscape);
            listView.ItemSpacing = spacing;
            // Saved settings win only when the current layout has an entry and defaultLayout is
            // false. The ContainsKey check keeps the indexer below from being hit for layouts that
            // were never customised.
            if (cardControlsObject.cardSettings.ContainsKey(cardControlsObject.currentLayout) && !defaultLayout)
            {
                var layoutData = cardControlsObject.cardSettings[cardControlsObject.currentLayout];
                layout.SpanCount = layoutData.numColumns;
                appdata.CardSpacing = layoutData.contentSpacing;
                appdata.CardFontSize = layoutData.fontSize;
            } else
            {
                layout.SpanCount = defaultColumns;
                appdata.CardSpacing = defaultContentSpacing;
                appdata.CardFontSize = defaultFontSize;
            }
        }

        /// <summary>
        /// Refetches one bin by its Tag_Number and replaces the entry at selectedIndex.
        /// Part_Number_ID, ImageUrl and ServerRowIndex from the old card are copied onto the
        /// fetched card.
        /// </summary>
        async Task ReplaceSingleBinData(string selectedBin, int selectedIndex)
        {
            ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = InputTransparent = true;

            var appdata = (AppData) BindingContext;
            var parameters = new Dictionary<string, string>();
            parameters.Add("MainAreaGUID", appdata.mainAreaGUID);
            parameters["Tag_Number"] = selectedBin;
            // Null IDs are sent as empty strings, so both keys are always present in the request.
            if (selectedCard["Part_Number_ID"] != null)
            {
                parameters["Part_Number_ID"] = selectedCard["Part_Number_ID"].ToString();
            }
            else
            {
                parameters["Part_Number_ID"] = string.Empty;
            }
            if (selectedCard["Order_Material_ID"] != null)
            {
                parameters["Order_Material_ID"] = selectedCard["Order_Material_ID"].ToString();
            }
            else
            {
                parameters["Order_Material_ID"] = string.Empty;
            }

            var imageUrl = "";
            object serverRowIndex = null;
            // These values are captured before selectedCard is replaced by the fetched dictionary.
            // When Part_Number_ID is null, ImageUrl is not read and stays "".
            var repositoryID = selectedCard["Part_Number_ID"];
            if (selectedCard["Part_Number_ID"] != null)
            {
                imageUrl = selectedCard["ImageUrl"].ToString();
            }
            if (selectedCard.ContainsKey("ServerRowIndex"))
            {
                serverRowIndex = selectedCard["ServerRowIndex"];
            }
            // A null result here takes the failure branch below.
            var card = (await rootPage.TryCatch<MFGCustomDict>(Service.GetSingleBinData, parameters));
            if (card != null)
            {
                selectedCard = card;
                selectedCard["Part_Number_ID"] = repositoryID;
                selectedCard["ImageUrl"] = imageUrl;
                selectedCard["ServerRowIndex"] = serverRowIndex;
                invSearchResults[selectedIndex] = selectedCard;
            }
            else
            {
                selectedCard = null;
                // BackToNoResults lays out an empty list, and that path resets the indicator and
                // InputTransparent. So the early return still leaves input unblocked.
                await BackToNoResults();
                return;
            }
            ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = InputTransparent = false;
        }

        /// <summary>
        /// An async void event handler that routes through rootPage.TryCatch, passing sender and
        /// args on to the delegate as its params array.
        /// </summary>
        async void ShowBinDetails(object sender, EventArgs args)
        {
            await rootPage.TryCatch(ShowBinDetailsDelegate, sender, args);
        }

        async Task ShowBinDetailsDelegate(params object[] args)
        {
            // args[0] must be the tapped Frame, and its BindingContext must be the card
            // dictionary.
            var sender = (Xamarin.Forms.Frame) args[0];
            var tappedCard = (MFGCustomDict)sender.BindingContext;
            selectedCard = tappedCard;
            InputTransparent = true;
            var selectedBin = selectedCard["Tag_Number"].ToString();
            // The index is the card's position in DisplayItems; ReplaceSingleBinData writes the
            // refreshed card into invSearchResults at that same index.
            await ReplaceSingleBinData(selectedBin, listView.DataSource.DisplayItems.IndexOf(tappedCard));
            // selectedCard is null only when the refetch failed and the page has already returned
            // to the no-results state.
            if (selectedCard == null) return;
            // Copies Stocking_Quantity into Adjusted_Quantity on the fresh card before the detail
            // page opens.
            selectedCard["Adjusted_Quantity"] = selectedCard["Stocking_Quantity"];
            appdata.CurrentItem = selectedCard;
            partDetailsPage = new PartAdjustorPage(selectedCard, this)
            {
                BindingContext = BindingContext,
                CallingPage = this
            };
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(partDetailsPage);
            // Input is unblocked only after the push has completed.
            InputTransparent = false;
        }

        /// <summary>
        /// The cancel button completes the popup with "", and a scan completes it with the scanned
        /// string. An empty result skips the search.
        /// </summary>
        async void ShowScanDialog(object sender, EventArgs args)
        {
            InputTransparent = true;
            var barcodeSearchView = new ScanDialogView(false) { WidthRequest = Width };
            var popup = new PopupDialog<string>(barcodeSearchView);
            barcodeSearchView.CancelButtonEventHandler += (send, obj) => popup.PageClosedTaskCompletionSource.SetResult("");
            barcodeSearchView.ScanResultEventHandler += (result, obj) => popup.PageClosedTaskCompletionSource.SetResult((string) result);

            try
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);

                var result = await popup.PageClosedTask;
                // The popup is popped through rootPage only after a result has arrived.
                await rootPage.PopPopup();
                if (!String.IsNullOrEmpty(result))
                {
                    // The trimmed scan goes into SearchText, and scanned is set before Search
                    // runs.
                    SearchText.Text = result.Trim();
                    scanned = true;
                    await Search();
                }

                InputTransparent = false;
            } catch (Exception e)
            {
                InputTransparent = false;
                await rootPage.HandleError(e.Message, null, null, null, e);
            }
        }

        /// <summary>
        /// Pops only the top popup, if one is open. The empty list then sends DynamicallyLayout
        /// down its no-results branch.
        /// </summary>
        public async Task BackToNoResults()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            invSearchResults = new List<MFGCustomDict>();
            DynamicallyLayout();
        }

        public async void Home_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            await rootPage.GoToInventorySearch();
            InputTransparent = false;
        }

        /// <summary>
        /// Any other message value leaves the label's previous text in place.
        /// </summary>
        public async Task LoadingMessage(ReloadingMessage message, bool fadeIn)
        {
            if (message == ReloadingMessage.SingleRowDataReloading)
            {
                ReloadingLabel.Text = IxreVo.Languages.ReloadingCard;
            }
            else if (message == ReloadingMessage.OrientationSwitch)
            {
                ReloadingLabel.Text = "One moment...";
            } else if (message == ReloadingMessage.Search)
            {
                ReloadingLabel.Text = IxreVo.Languages.FetchingResults;
            }
            if (fadeIn)
            {
                this.Reloading.IsVisible = true;
                // The fade-in is not awaited, so the caller goes on while the overlay appears.
                _ = this.Reloading.FadeTo(1, 500);
            }
            else
            {
                // The fade-out is awaited, so the overlay is hidden only after its 500 ms fade
                // ends.
                await this.Reloading.FadeTo(0, 500);
                this.Reloading.IsVisible = false;
            }
            return;
        }

        /// <summary>
        /// Choosing Cancel does nothing. Otherwise, once the localization changes, a new
        /// InventorySearch with the same appdata is inserted below this page and this page is
        /// popped.
        /// </summary>
        async Task ShowLanguageOptions()
        {
            var changeLanguagePage = new ChangeLanguagePage();
            var language = await changeLanguagePage.Language(Navigation);
            if (language != Languages.Cancel)
            {
                await rootPage.ChangeLocalization(language, async () => {
                    // appdata is captured into a local before the main-thread callback runs.
                    var data = appdata;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var newPage = new InventorySearch { BindingContext = data, FirstAppearance = false };
                        Navigation.InsertPageBefore(newPage, this);
                        Application.Current.MainPage.Navigation.PopAsync();
                    });
                });
            }
        }

        /// <summary>
        /// A linear scan that returns the first card whose BinLocations_ID string equals
        /// selectedPart, or null if none match.
        /// </summary>
        MFGCustomDict GetReloadedCard(string selectedPart)
        {
            foreach (var card in invSearchResults)
            {
                if (selectedPart == card["BinLocations_ID"].ToString())
                {
                    return card;
                }
            }
            return null;
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button is hidden only for an exactly empty string.
            if (SearchText.Text == "")
            {
                ClearContainer.IsVisible = false;
                return;
            }
            ClearContainer.IsVisible = true;
        }

        private void BackArrow_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            // Results are cleared before the pop. The pop is not awaited, so input is unblocked at
            // once.
            invSearchResults.Clear();
            Application.Current.MainPage.Navigation.PopAsync();
            InputTransparent = false;
        }

        protected override bool OnBackButtonPressed()
        {
            invSearchResults.Clear();
            Application.Current.MainPage.Navigation.PopAsync();
            // Returning true marks the hardware back press as handled, because this method pops
            // the page itself after clearing the results.
            return true;
        }

        private async void SelectScanType(object sender, EventArgs e)
        {
            var options = new List<string>();
            options.Add("Part Number ID");
            options.Add("Part Number");
            options.Add("Tag Number");
            InputTransparent = true;

            var optionsView = new OptionsView(options, null, Languages.SelectScanType);
            var popup = new PopupDialog<string>(optionsView, false);
            optionsView.OptionEventHandler += (str, obj) => popup.PageClosedTaskCompletionSource.SetResult((string)str);
            await PopupNavigation.Instance.PushAsync(popup);

            var result = await popup.PageClosedTask;
            // Any result other than "Tag Number" or "Part Number ID" is stored as "Part Number".
            if (result == "Tag Number")
            {
                appdata.ScanType = "Tag Number";
            } else if (result == "Part Number ID")
            {
                appdata.ScanType = "Part Number ID";
            } else
            {
                appdata.ScanType = "Part Number";
            }
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
            // The choice is saved under "scanType" and written to disk before input is unblocked.
            Xamarin.Forms.Application.Current.Properties["scanType"] = appdata.ScanType;
            await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            InputTransparent = false;
        }

        void FocusInput()
        {
            // Focus is set through the main thread, since callers may not be on it.
            Device.BeginInvokeOnMainThread(() =>
            {
                SearchText.Focus();
            });
        }

        private async Task<bool> WarehouseCode_TextCompleted(object sender, EventArgs a)
        {
            // Search is not awaited, so the warehouse code is saved at once. The save is not
            // awaited either, and the method always returns true.
            Search();
            Xamarin.Forms.Application.Current.Properties["warehouseCode"] = appdata.WarehouseCode;
            _ = Xamarin.Forms.Application.Current.SavePropertiesAsync();
            return true;
        }
    }
}
