using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromptDialog : ContentView
    {
        //---- OptionEventHander
        // If a Message Options Prompt is generated, specifies a method to run when a result is retrieved
        //----
        public EventHandler OptionEventHandler { get; set; }

        //---- appdata
        // Reads the app data from rootpage
        //----
        public AppData appdata
        {
            get { return (AppData)rootPage.BindingContext; }
        }

        //---- OptionsMap
        // Maps internal E2 options to managed strings
        //----
        public static Dictionary<string, string> OptionsMap = new Dictionary<string, string>(){
            { "OK", Languages.ResponseOptions_OK.ToUpper() },
            { "CANCEL", Languages.ResponseOptions_CANCEL.ToUpper() },
            { "ABORT", Languages.ResponseOptions_ABORT.ToUpper() },
            { "RETRY", Languages.ResponseOptions_RETRY.ToUpper() },
            { "IGNORE", Languages.ResponseOptions_IGNORE.ToUpper() },
            { "YES", Languages.ResponseOptions_YES.ToUpper() },
            { "NO", Languages.ResponseOptions_NO.ToUpper() },
            { "YES_ALL", Languages.ResponseOptions_YES_ALL.ToUpper() },
            { "NO_ALL", Languages.ResponseOptions_NO_ALL.ToUpper() },
            { "MERGE", Languages.ResponseOptions_MERGE.ToUpper() },
            { "REPLACE", Languages.ResponseOptions_REPLACE.ToUpper() },
            { "I_AGREE",Languages.ResponseOptions_I_AGREE.ToUpper()},
            {"DECLINE",Languages.ResponseOptions_DECLINE.ToUpper() }
        };

        //---- DialogueBox
        // Opens a DialogueBox.
        //
        // A ProPrompt behaves slightly differently from an ordinary prompt. There are three types of Prompt:
        // 1. "Not a ProPrompt". This is an ordinary prompt without options (like FallbackAlert) that simply displays a message and calls a method upon "OK".
        // 2. "IsUserInputPrompt", which prompts the user to enter some text
        // 3. "IsMessageOptionsPrompt", which sends a message back to P3 depending on what a user option they choose.
        //----
        public NavigationScreen rootPage;
        string entryText;

        public PromptDialog(string title, string message, ProPromptValidationParameters proPromptParameters = null)
        {
            // The first page on the navigation stack must be a NavigationScreen, or this cast
            // throws; appdata reads its BindingContext.
            rootPage = (NavigationScreen)(Application.Current.MainPage).Navigation.NavigationStack[0];
            InitializeComponent();



            // Sizing reruns on every size change, so rotation re-fits the popup.
            SizeChanged += Sizing;

            Title.Text = title;
            Message.Text = message;
            // Any other prompt type with parameters adds no buttons, leaving the popup with no way
            // to answer.
            if (proPromptParameters != null)
            {
                // If the prompt is an options prompt, fire method to log + return a response
                if (proPromptParameters.proPromptType == ProPromptType.IsMessageOptionsPrompt)
                {
                    foreach (string buttonLabel in proPromptParameters.options)
                    {
                        // Throws KeyNotFoundException if an option label has no entry in
                        // responseIDs; every label in options needs a matching ID.
                        ResponseButtonContext bContext = new ResponseButtonContext(proPromptParameters.responseIDs[buttonLabel]);
                        LabelButton optionButton = new LabelButton()
                        {
                            Text = Utilities.GetValue(OptionsMap, buttonLabel),
                            FontName = "OpenSans-Bold",
                            FontSize = 22,
                            BindingContext = bContext,
                            HeightRequest = 1000,
                            WidthRequest = 1000,

                        };
                        optionButton.Clicked += ResponseClicked;
                        StackLayout holder = new StackLayout { HeightRequest = 1000, WidthRequest = 1000 };
                        holder.Children.Add(optionButton);
                        UserInputStack.Children.Add(holder);
                    }
                    // Width is 115 per option: 110 for the button plus 5 of spacing, so three
                    // options request 345.
                    UserInputStack.WidthRequest = proPromptParameters.options.Count * 110 + proPromptParameters.options.Count * 5;
                    // Options prompts return early so the OK button and the visible close X below
                    // are never added.
                    return;
                }
                //if the prompt asks for user input, get user input and produce error messages

                if (proPromptParameters.proPromptType == ProPromptType.IsUserInputPrompt)
                {
                    Entry userInput = new Entry();
                    // entryText stays null until the user types, so pressing OK on an untouched
                    // box passes null as the sender.
                    userInput.TextChanged += (s, a) => entryText =  userInput.Text;
                    LabelButton okButton = new LabelButton() { Text = Languages.OK, FontName = "OpenSans-Bold", FontSize = 22, HeightRequest = 100, WidthRequest = 110 };
                    okButton.Clicked += EntryClicked;
                    // Pressing return on the keyboard answers the same way as the OK button.
                    userInput.Completed += EntryClicked;
                    UserInputStack.HorizontalOptions = userInput.HorizontalOptions = LayoutOptions.FillAndExpand;
                    UserInputStack.Children.Add(userInput);
                    UserInputStack.Children.Add(okButton);
                }
            }
            //otherwise fire OK button to panel if its a confirmation alert without options
            else
            {
                Close.IsVisible = true;
                LabelButton okButton = new LabelButton()
                {
                    Text = Languages.OK,
                    FontName = "OpenSans-Bold",
                    FontSize = 22,
                    HeightRequest = 100,
                    WidthRequest = 150,

                };
                Close.Clicked += ReturnClicked;
                okButton.Clicked += ReturnClicked;
                UserInputStack.Children.Add(okButton);

            }
        }

        void Sizing(object sender, EventArgs e)
        {
            // Using the smaller side keeps the popup at three quarters of the screen width in
            // either orientation, e.g. 400 wide on an 800 by 533 screen.
            double shorterSide = Math.Min(Application.Current.MainPage.Height, Application.Current.MainPage.Width);
            PopupStack.WidthRequest = (shorterSide * 3 / 4);
            // Messages over 850 characters get a scroller half the page height instead of the
            // fixed 100 from the XAML.
            if (Message.Text.Length > 850) // if its big, let it be longer to match text
            {
                MessageScroller.HeightRequest = Application.Current.MainPage.Height / 2;
            }
        }

        void ResponseClicked(object sender, EventArgs e)
        {
            // Once any answer is chosen the whole popup stops taking touches, so the handler runs
            // at most once per tap sequence; the popup is never made interactive again here.
            this.InputTransparent = true; // ensures no double clicks & idle elsewhere
            ResponseButtonContext bContext = (ResponseButtonContext)((LabelButton)sender).BindingContext;
            // The answer is passed as the sender argument, not in EventArgs; subscribers must cast
            // sender to string.
            OptionEventHandler?.Invoke(bContext.ResponseID.ToString(), e);
        }
        void EntryClicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            OptionEventHandler?.Invoke(entryText, e);
        }
        void ReturnClicked(object sender, EventArgs e)
        {
            this.InputTransparent = true;
            // A plain alert reports an empty string, whether closed by OK or by the X.
            OptionEventHandler?.Invoke("", e);
        }
    }
}
