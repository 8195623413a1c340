using FendaVik;
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Exception = System.Exception;
using BindingMode = Xamarin.Forms.BindingMode;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CriteriaDialogView : Xamarin.Forms.ContentView
    {   
        InventorySearch callingSearchPage;
        ResultsPage callingResultsPage;

        List<string> optionsList;
        string frameColor;
        Xamarin.Forms.Color filterTextColor;
        Dictionary<SearchCriteria, string> FiltersDictionary = new Dictionary<SearchCriteria, string>()
        {
          {SearchCriteria.Material_Location_Code,"Material Location Code"},
          {SearchCriteria.Part_Description,"Part Description"},
          {SearchCriteria.Lot_Number,"Lot #"},
          {SearchCriteria.Product_Code,"Product Code"},
          {SearchCriteria.Tag_Number,"Tag #"},
          {SearchCriteria.Vendor_Code,"Vendor Code"},
        };

        //Contains all posible criteria, that is to say, it contains the full list and updates with each 
        //added criteria, contrasting with the typical current Criteria list I'm more used to interacting with
        //that only contains the critaria at any given time.
        List<SearchCriteria> fullCritList = new List<SearchCriteria>();

        Bictionary<SearchCriteria, string> biDict = new Bictionary<SearchCriteria, string>()
        {
          {SearchCriteria.Material_Location_Code,"Material Location Code"},
          {SearchCriteria.Part_Description,"Part Description"},
          {SearchCriteria.Lot_Number,"Lot #"},
          {SearchCriteria.Product_Code,"Product Code"},
          {SearchCriteria.Tag_Number,"Tag #"},
          {SearchCriteria.Vendor_Code,"Vendor Code"},
        };


        bool addNotFired = true;

        string chosenOption;


        /// <summary>
        /// Pass one calling page. When both are given, only the search page is kept. When both are
        /// null, building the option list later throws.
        /// </summary>
        public CriteriaDialogView(InventorySearch partSearchPage=null, ResultsPage searchResultsPage=null)
        {
            InitializeComponent();

            if (partSearchPage != null)
            {
                callingSearchPage = partSearchPage;
            }
            else
            {
                callingResultsPage = searchResultsPage;
            }

            //shrinks frames back to theit default heights so that they wrap the correct contents
            PopupStack.HeightRequest = -1;

            // Sorts by the first character of each enum name only. Since OrderBy is stable, names
            // sharing a first letter keep their declaration order.
            fullCritList = Enum.GetValues(typeof(SearchCriteria))
                      .Cast<SearchCriteria>()
                      .OrderBy(v => v.ToString()[0])
                      .ToList();

            // Close Button
            Close.Clicked += Close_Clicked;

            // ShowList Button
            ShowList.Clicked += ShowList_Clicked;

            // Somewhat mysterious little handlers that sync the height of the item select frame with 
            // the entry based on content for a more managable sizing flow
            CriteriaScroller.SizeChanged += CriteriaScroller_SizeChanged;
            CriteriaStack.ChildAdded += CriteriaStack_ChildrenModified;
            CriteriaStack.ChildRemoved += CriteriaStack_ChildrenModified;
        }

        public System.EventHandler ActionEventHandler { get; set; }

        private void CriteriaScroller_SizeChanged(object sender, EventArgs e)
        {
            // The extra 70 matches the 40 height of the controls row plus the 30 spacing of
            // PopupStack, so the buttons stay inside the popup.
            PopupStack.HeightRequest = FilterStack.Height + 70;
        }

        //Handles resizing EntryStack, ensures the 'list all items wenn added' button is always the same height as the
        //criteria entry details box
        private void CriteriaStack_ChildrenModified(object sender,  EventArgs e)
        {
            double totalHeight = 0;
            foreach (var criterion in CriteriaStack.Children)
            {
                totalHeight += criterion.Height;
            }
            // I found the filter thing was freaking out when there was more than one item
            // I added this to limit the height of the scroll view so that it never gets longer than
            // two items. It's a bit hacky but works
            if (totalHeight > 75)
            {
                // Above 75 units of filter height (about two filters), the scroller is capped at
                // 100 and scrolls instead of growing.
                CriteriaScroller.HeightRequest = 100;
            }
            else
            {
                // A request of -1 lets the scroller return to its natural content height.
                CriteriaScroller.HeightRequest = -1;

            }
        }

        // Close Popup
        private void Close_Clicked(object sender,  EventArgs e)
        {
            InputTransparent = true;

            List<Criterion> childList = new List<Criterion>();
            foreach (Criterion criterion in CriteriaStack.Children)
            {
                childList.Add(criterion);
                
            }
     
            // Callers get an empty string as the sender, not this view.
            this.ActionEventHandler?.Invoke(string.Empty, e);
            InputTransparent = false;
        }

        //Fires when the select item button is clicked, genrates a list of criteria that has not been used to populate yet.
        //The logic is set up such that new criteria can be added until everything 'allowed' in SearchCriteria
        //has the opportunity to be used once.
        private async void ShowList_Clicked(object sender, EventArgs e)
        {
            InputTransparent = true;
            optionsList= new List<string>();
            foreach (SearchCriteria criterion in fullCritList)
            {
                //This is a less than ideal workaround to an issue where previously added criteria
                //should be removed from the pop-up list when we return to edit, and the information
                //passed in doesn't distinguish between previously opened and new popups.

                //on creation calling from the search page we have no critera so we just pull everything.

                //a new page created by the results page gets the current crit from the search page.  (this is the fix)

                if (callingSearchPage != null)
                {
                    // Only criteria the calling page does not already hold are offered, so each
                    // filter can be used once. Removing a filter from currentCriteria makes it
                    // selectable again.
                    if (!callingSearchPage.currentCriteria.Contains(criterion))
                    optionsList.Add(biDict[criterion]);
                }
                else if (!callingResultsPage.currentCriteria.Contains(criterion))
                    optionsList.Add(biDict[criterion]);
            }

            // A hidden last child is a filter that was chosen but never added. It is dropped so
            // the new choice does not leave a second hidden entry.
            if ((CriteriaStack.Children.Count != 0) && !CriteriaStack.Children[CriteriaStack.Children.Count -1].IsVisible)
            {
                CriteriaStack.Children.RemoveAt(CriteriaStack.Children.Count - 1);
            }

            // Re-arms the Add handler for the next selection. After one add it stays off until the
            // list is opened again.
            addNotFired = true;
            InputTransparent = false;

            await ShowOptions();
            InputTransparent = false;
        }

        //Formal item selection region, set field visable once a criteria is selected.
        //Big event handlers fire after choose, then a sub dialog and more event handles fires after the popup/add button is used.
        private async Task ShowOptions()
        {
            //nudged to the right size if the selection popup appears above the frame (responsive)
            Add.HeightRequest = EntryStack.Height;
            // The popup returns either a display name from optionsList or Languages.Cancel.
            FilterPage popup = new FilterPage(optionsList);
            string option = await popup.Filter(Navigation);
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }

            // item selection handlered here
            if (option != Languages.Cancel)
            {
          
                // Kept in a field because the Add handler reads it when clicked, not when it was
                // attached.
                chosenOption = option;
                ListLabel.Text = option;

                // Enables Add only when filters already exist and a value is typed. The handler
                // below also sets the button from the entry text.
                if (CriteriaStack.Children.Count != 0 && !string.IsNullOrEmpty(CriterionEntry.Text))
                {
                    Add.IsEnabled = true;
                    Add.Opacity = 1;
                }

                //Creates then hides the filter, once 'x' is clicked remove.
                //This happens to provide the benefit of more easily populating a live 'kept' list
                //later on when we've selected it and need to add it to the search.
                CriteriaStack.Children.Add(new Criterion(option, biDict[option])
                {
                    IsVisible = false
                });

                // biDict maps both ways. Here the display string gives the SearchCriteria;
                // elsewhere the enum gives the display string.
                Criterion crit = GetCriterion(biDict[option]);

                //This activates the add button based on wether or not the entry has text thats not the default color.
                CriterionEntry.TextChanged += (s, a) =>
                {
                    // Add is enabled only when the entry has text and a criterion label is shown.
                    if (!string.IsNullOrEmpty(CriterionEntry.Text) && ListLabel.Text != "Select:")
                    {
                        Add.IsEnabled = true;
                        Add.Opacity = 1;
                    }

                    else
                    {
                        Add.IsEnabled = false;
                        Add.Opacity = 0.5;
                    }
                };

                //activates the add button.
                Add.Clicked += (s, a) =>
                {
                    // Together with the reset in ShowList_Clicked, this lets each selection add at
                    // most one filter even if Add is clicked repeatedly.
                    if (addNotFired)
                    {
                        addNotFired = false;

                        if (callingSearchPage != null)
                        {
                            // Records the criterion on the calling page so the next option list
                            // leaves it out.
                            callingSearchPage.currentCriteria.Add(biDict[chosenOption]);
                        }
                        else
                        {
                            callingResultsPage.currentCriteria.Add(biDict[chosenOption]);
                        }

                        // The hidden filter created for this selection is always the last child at
                        // this point, because any stale hidden one was removed first.
                        crit = (Criterion)CriteriaStack.Children[CriteriaStack.Children.Count - 1];
                        crit.IsVisible = true;

                        crit.labelsFrame.BackgroundColor= (Color)App.Current.Resources["AccentColor"];   
                        crit.name.TextColor = Color.Black;
                        crit.value.TextColor = Color.Black;

                        // The text is read before clearing the entry. Clearing raises TextChanged,
                        // which turns Add back off.
                        string crit_string = CriterionEntry.Text;
                        CriterionEntry.Text = "";
                        crit.value.Text = crit_string;

                        ListLabel.Text = Languages.Select;

                        Add.IsEnabled = false;
                        Add.Opacity = 0.5;

                        // Not awaited, so the scroll runs alongside the rest of this handler.
                        CriteriaScroller.ScrollToAsync(CriteriaStack, ScrollToPosition.End, true);

                        //modfies the critList Observable on the calling page
                        if (callingSearchPage != null)
                        {
                            callingSearchPage.AddCriterion(crit);
                        }
                        else
                        {
                            callingResultsPage.AddCriterion(crit);
                        }
                   
                    }
                };

                //X Button in top left of filter frame
                crit.clear.Clicked += (s, a) =>
                {
                    // Looks the filter up again by type when clicked, so it finds whatever filter
                    // of that criterion is in the stack at that time.
                    crit = GetCriterion(biDict[option]);
                    CriteriaStack.Children.Remove(crit);

                    //This removes an item from the addition menu based on a conditional check 
                    if (callingSearchPage != null)
                    {
                        // Frees the criterion for reuse and mirrors the removal on the calling
                        // page's own list.
                        callingSearchPage.currentCriteria.Remove(biDict[option]);
                        callingSearchPage.MirrorRemoveCriteria(crit.type);
                    }
                    else
                    {
                        callingResultsPage.currentCriteria.Remove(biDict[option]);
                        callingResultsPage.MirrorRemoveCriteria(crit.type);
                    }

                    CriterionEntry.Text = "";

                };
                
                // Moves focus to the entry so the value can be typed right after choosing a
                // criterion.
                CriterionEntry.Focus();
                InputTransparent = false;
            }
        }

        // Search Through the stack for a cirterion that matches, should give us the value of that crit to sort in the result list
        private Criterion GetCriterion(SearchCriteria criterion)
        {
            // Returns the first filter of the given type. Only one is expected per type, since
            // each criterion is offered once.
            foreach (Criterion crit in CriteriaStack.Children)
                if (crit.type == criterion)
                    return crit;
            // Returns null when no filter of that type is in the stack.
            return null;
        }
    }
}
