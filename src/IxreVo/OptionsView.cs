/*
 * Builds a popup-style menu from a list of strings. A frame holds a grid whose row 0 is a title
 * label, row 1 a scrolling stack of option buttons and row 2 a Cancel button. The constructor lays
 * out the containers, picks colours from the MainColor resource, and sizes text and rows by screen
 * size before adding the header and buttons. A click blocks further input on the view and passes
 * the tapped button's text as the sender to OptionEventHandler.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class OptionsView : ContentView
    {
        /// <summary>
        /// Font size and button height chosen by Sizing from the screen size; AddElements reads
        /// both when building the controls.
        /// </summary>
        private double TextSize;
        private double ElementHeight;
        private Color mainColor;
        private Color textColor;
        private Frame OuterFrame;
        private StackLayout OptionsStack;
        private Grid TotalGrid;
        public EventHandler OptionEventHandler { get; set; }

        /// <summary>
        /// Constructor that leverages a list of strings to create a temporary menu
        /// </summary>
        /// <param name="options"></param>
        /// <param name="title"></param>
        public OptionsView(List<string> options, Dictionary<string, Color> textColors = null, string title = null)
        {
            // The frame clips its content to its bounds and is centred with a 25-unit margin.
            OuterFrame = new Frame()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 20,
                Padding = 0.0,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                IsClippedToBounds = true,
                Margin = new Thickness(25)
            };

            OptionsStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 1,
                BackgroundColor = Color.Transparent
            };
            // Three auto-height rows for title, option list and Cancel; Sizing then fixes row 0 to
            // ElementHeight.
            TotalGrid = new Grid()
            {
                RowSpacing = 1,
                BackgroundColor = Color.Transparent,
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto },
                    new RowDefinition{ Height = GridLength.Auto }
                }
            };
            // With a MainColor resource, text is white on that colour; otherwise it is DodgerBlue
            // on light grey.
            if (Application.Current.Resources["MainColor"] != null)
            {
                mainColor = (Color)Application.Current.Resources["MainColor"];
                textColor = Color.White;
            }
            else
            {
                mainColor = Color.LightGray;
                textColor = Color.DodgerBlue;
            }
            this.BackgroundColor = Color.Transparent;
            // Must run before AddElements, which uses TextSize and ElementHeight.
            Sizing();
            ScrollView optionsScroll = new ScrollView()
            {
                Content = OptionsStack
            };
            // Only the option list scrolls; the title and Cancel stay fixed in rows 0 and 2.
            Grid.SetRow(optionsScroll, 1);
            TotalGrid.Children.Add(optionsScroll);
            OuterFrame.Content = TotalGrid;
            Content = OuterFrame;
            // Cancel is appended to the caller's own list, so the list passed in grows by one
            // entry.
            options.Add(Languages.Cancel);
            if(textColors == null)
            {
                textColors = new Dictionary<string, Color>();
            }
            // Cancel is always red, overriding any colour the caller gave for it.
            textColors[Languages.Cancel] = Color.Red;
            AddElements(options, textColors, title);
        }

        private void Sizing()
        {
            // Screens under 5 inches get medium text and 55-unit rows, 5 to under 8 inches medium
            // text and 75, larger ones large text and 75; a 6-inch screen, for example, gives
            // medium text and 75.
            if (DependencyService.Get<IScreenSizeInches>().GetScreenSizeInches() < 5)
            {
                TextSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                ElementHeight = 55;
            }
            else if (DependencyService.Get<IScreenSizeInches>().GetScreenSizeInches() < 8)
            {
                TextSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                ElementHeight = 75;
            }
            else
            {
                TextSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
                ElementHeight = 75;
            }
            TotalGrid.RowDefinitions[0].Height = ElementHeight;
        }

        private void AddElements(List<string> options, Dictionary<string,Color> textColors, string title = null)
        {
            if(title == null)
            {
                title = Languages.Options;
            }
            // Android titles are upper-cased.
            title = Device.RuntimePlatform == "Android" ? title.ToUpper() : title;
            Label header = new Label()
            {
                Text = title,
                TextColor = textColor,
                BackgroundColor = mainColor,
                FontSize = TextSize,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = ElementHeight,
                WidthRequest = 400,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The header has no row set, so it lands in row 0.
            TotalGrid.Children.Add(header);
            foreach (var option in options)
            {
                Button tempOption = new Button()
                {
                    Text = option,
                    TextColor = textColor,
                    FontSize = TextSize,
                    BackgroundColor = mainColor,
                    CornerRadius = 0,
                    HeightRequest = ElementHeight,
                    WidthRequest = 400
                };
                tempOption.Clicked += Option_Clicked;
                // A caller-given colour makes the button bold; gray text also disables it, leaving
                // the option visible but not clickable.
                if (textColors.ContainsKey(option))
                {
                    tempOption.TextColor = textColors[option];
                    tempOption.FontAttributes = FontAttributes.Bold;
                    if(tempOption.TextColor == Color.Gray)
                    {
                        tempOption.IsEnabled = false;
                    }
                }
                // The first Cancel entry goes to row 2 and ends the loop, so any entries after it
                // in the list are not added.
                if(option == Languages.Cancel)
                {
                    TotalGrid.Children.Add(tempOption);
                    Grid.SetRow(tempOption, 2);
                    return;
                }
                else
                {
                    OptionsStack.Children.Add(tempOption);
                }
            }
        }

        private void Option_Clicked(object sender, EventArgs e)
        {
            // The whole view ignores input after one click, so only one choice is reported.
            InputTransparent = true;
            // The sender is the button's text, not the button, so handlers compare it with the
            // option strings.
            OptionEventHandler?.Invoke(((Button)sender).Text, e);
        }
    }
}
