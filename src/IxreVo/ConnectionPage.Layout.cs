/*
 * Builds the connection page's view tree in code. A five-row grid holds the language picker, the
 * logo, a frame of login fields, and the scanner and about buttons. That grid sits under a dimming
 * overlay and a hidden EULA popup inside an absolute layout. The entry fields bind two-way to the
 * page's binding context.
 */
namespace IxreVo
{
    using System.Linq;
    using Syncfusion.ListView.XForms;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Connection page class
    /// </summary>
    public partial class ConnectionPage : ContentPage
    {
        /// <summary>
        /// The Resources dictionary is filled before the "Common" converter is read back from it,
        /// so the button icon bindings can use that converter.
        /// </summary>
        private void InitializeComponent()
        {
            templateOption = new DataTemplate(CreateOptionTemplate);
            templateSelection = new DataTemplate(CreateSelectionTemplate);

            Resources = new ResourceDictionary
            {
                { "Common", new CommonManipulator() },
                { "Lang", new LanguageManipulator() },
                { "Sizing", new LabelSizing() },
                { "TextAlt", new TextColorAlternator() },
                { "templateOption", templateOption },
                { "templateSelection", templateSelection }
            };

            IValueConverter commonConverter = (IValueConverter)Resources["Common"];

            // Top row: busy indicator and language selection
            ActivityIndicator = new Xamarin.Forms.ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                Color = Color.White,
                Margin = new Thickness(50, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            LangIcon = new SVG { WidthRequest = 20 };

            var langLabel = new CustomLabel
            {
                Text = Translate("LangAbbreviation"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontName = "OpenSans-Regular"
            };
            langLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, langLabel);

            LangStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Children = { LangIcon, langLabel }
            };

            LangOptions = new ViewButton
            {
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 50, 0)
            };
            LangOptions.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.Transparent);
            LangOptions.Clicked += ShowLanguageOptions;
            LangOptions.SetValue(ViewButton.InnerViewProperty, LangStack);

            AppLogo = new SVG();
            Grid.SetRow(AppLogo, 1);

            // Main frame
            ShowHideFields = new Button
            {
                BackgroundColor = Color.FromRgb(242, 242, 242),
                TextColor = Color.Black,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0)
            };

            CompanyHeader = CreateHeaderLabel("Company");

            listView = new SfListView
            {
                ItemSpacing = new Thickness(1),
                AutoFitMode = AutoFitMode.Height,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                ItemTemplate = templateOption,
                SelectedItemTemplate = templateSelection,
                LayoutManager = new GridLayout { SpanCount = 1 }
            };
            Grid.SetRow(listView, 1);

            Undo = new LabelButton
            {
                Text = "RESET",
                FontName = "Staatliches-Regular",
                FontSize = 20,
                IconImageSpacing = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(Undo, 0);
            Undo.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.FromRgb(136, 213, 42));
            Undo.SetBinding(LabelButton.IconSVGImageNameProperty, new Binding(".", converter: commonConverter, converterParameter: "CounterClockCircleArrow"));

            Minus = new LabelButton
            {
                Text = "DELETE",
                FontName = "Staatliches-Regular",
                FontSize = 20,
                IconImageSpacing = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(Minus, 1);
            Minus.SetValue(ViewButtonBase.ButtonBackgroundColorProperty, Color.FromRgb(255, 83, 26));
            Minus.SetBinding(LabelButton.IconSVGImageNameProperty, new Binding(".", converter: commonConverter, converterParameter: "TrashCan"));

            Plus = new LabelButton
            {
                Text = "NEW",
                FontName = "Staatliches-Regular",
                FontSize = 20,
                ButtonBackgroundColor = AppColor("AccentColor"),
                IconImageSpacing = 8,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(Plus, 2);
            Plus.SetBinding(LabelButton.IconSVGImageNameProperty, new Binding(".", converter: commonConverter, converterParameter: "Plus"));

            var companyButtons = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { Undo, Minus, Plus }
            };
            Grid.SetRow(companyButtons, 2);

            var companyGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 100 },
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 2 }
                },
                Children = { CompanyHeader, listView, companyButtons }
            };

            var companyFrame = new Frame
            {
                OutlineColor = Color.Gray,
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                CornerRadius = 5,
                IsVisible = false,
                Content = companyGrid
            };

            ServerHeader = CreateHeaderLabel("Server");

            Server = new E2MFGField
            {
                BackgroundColor = Color.WhiteSmoke
            };
            Server.SetBinding(E2Field.FieldValueProperty, new Binding("Server", BindingMode.TwoWay));
            Server.TextChanged += Common_TextChanged;
            Server.TextColor = Color.Black;
            Server.SetValue(E2Field.KeyboardProperty, Keyboard.Url);
            Server.FormatCheck = E2Field.FormatCheckOptions.NotifyOnly;
            Server.SetValue(E2Field.HideLabelProperty, true);

            DatabaseHeader = CreateHeaderLabel("Database");

            EntryNoKeyboard = new EntryNoKeyboardCross
            {
                BackgroundColor = Color.WhiteSmoke
            };
            var databaseTap = new TapGestureRecognizer();
            databaseTap.Tapped += ShowDatasourceOptions;
            EntryNoKeyboard.GestureRecognizers.Add(databaseTap);

            DatabaseFrame = new Frame
            {
                BackgroundColor = Color.WhiteSmoke,
                BorderColor = Color.FromRgb(118, 115, 123),
                Padding = new Thickness(1),
                HasShadow = false,
                CornerRadius = 2,
                Content = EntryNoKeyboard
            };

            TerminalHeader = CreateHeaderLabel("Terminal");
            TerminalHeader.IsVisible = false;

            Terminal = new E2MFGField();
            Terminal.SetBinding(E2Field.FieldValueProperty, new Binding("Terminal", BindingMode.TwoWay));
            Terminal.TextChanged += Common_TextChanged;
            Terminal.IsVisible = false;
            Terminal.BackgroundColor = Color.WhiteSmoke;
            Terminal.TextColor = Color.Black;
            Terminal.FormatCheck = E2Field.FormatCheckOptions.NotifyOnly;
            Terminal.SetValue(E2Field.HideLabelProperty, true);

            DetailedFields = new StackLayout
            {
                IsVisible = false,
                Children = { companyFrame, ServerHeader, Server, DatabaseHeader, DatabaseFrame, TerminalHeader, Terminal }
            };

            UserNameHeader = CreateHeaderLabel("UserName");

            UserName = new E2MFGField();
            UserName.SetBinding(E2Field.FieldValueProperty, new Binding("UserName", BindingMode.TwoWay));
            UserName.TextChanged += Common_TextChanged;
            UserName.BackgroundColor = Color.WhiteSmoke;
            UserName.TextColor = Color.Black;
            UserName.FormatCheck = E2Field.FormatCheckOptions.NotifyOnly;
            UserName.SetValue(E2Field.HideLabelProperty, true);

            PasswordHeader = CreateHeaderLabel("Password");

            Password = new E2MFGField();
            Password.SetBinding(E2Field.FieldValueProperty, new Binding("Password", BindingMode.TwoWay));
            Password.SetValue(E2Field.IsPasswordProperty, true);
            Password.TextChanged += Common_TextChanged;
            Password.BackgroundColor = Color.WhiteSmoke;
            Password.TextColor = Color.Black;
            Password.FormatCheck = E2Field.FormatCheckOptions.NotifyOnly;
            Password.SetValue(E2Field.HideLabelProperty, true);

            var fieldsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { DetailedFields, UserNameHeader, UserName, PasswordHeader, Password }
            };

            var fieldsScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.Center,
                Content = fieldsStack
            };

            Login = new LabelButton
            {
                HeightRequest = 50,
                Text = Translate("Login"),
                FontSize = 25,
                FontName = "Staatliches-Regular",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            Login.SetValue(ViewButtonBase.CornerRadiusProperty, 3f);

            var loginLayout = new RelativeLayout
            {
                Margin = new Thickness(25, 20, 25, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loginLayout.Children.Add(
                Login,
                xConstraint: Constraint.RelativeToParent(parent => parent.Width * 0.1),
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width * 0.8));

            var frameStack = new StackLayout
            {
                Padding = new Thickness(0, 15),
                Children = { ShowHideFields, fieldsScroll, loginLayout }
            };

            MainFrame = new Frame
            {
                BackgroundColor = Color.White,
                WidthRequest = 400,
                CornerRadius = 10,
                Margin = new Thickness(25, 50),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = frameStack
            };
            Grid.SetRow(MainFrame, 2);

            // Bottom rows: scanner and about
            Scanner = new LabelButton
            {
                HeightRequest = 50,
                ButtonBackgroundColor = AppColor("MainColor"),
                IconImageSpacing = 15,
                IconWidthRequest = 30,
                Text = Translate("ScanQRCode"),
                FontSize = 16,
                FontName = "OpenSans-Regular",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(Scanner, 3);
            Scanner.Clicked += ShowScanDialog;

            About = new CircleSVGImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(0, 0, 30, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(About, 4);
            About.Clicked += ShowAboutPage;

            TotalGrid = new Grid
            {
                BackgroundColor = AppColor("MainColor"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                Children = { ActivityIndicator, LangOptions, AppLogo, MainFrame, Scanner, About }
            };

            ScreenDimmer = new BoxView
            {
                Opacity = 0.2,
                BackgroundColor = Color.Black,
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(ScreenDimmer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ScreenDimmer, AbsoluteLayoutFlags.All);

            var pageGrid = new Grid
            {
                Children = { TotalGrid, ScreenDimmer }
            };
            AbsoluteLayout.SetLayoutBounds(pageGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(pageGrid, AbsoluteLayoutFlags.All);

            Eula = new PopupEULA();
            AbsoluteLayout.SetLayoutBounds(Eula, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Eula, AbsoluteLayoutFlags.All);
            Eula.SetValue(PopupEULA.IsReadOnlyProperty, false);
            Eula.IsVisible = false;

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(pageGrid);
            rootLayout.Children.Add(Eula);

            Content = rootLayout;
        }

        private static Label CreateHeaderLabel(string textKey)
        {
            var label = new Label
            {
                Text = Translate(textKey),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            // The size is set after construction because GetNamedSize needs the label instance to
            // resolve the size.
            label.FontSize = Device.GetNamedSize(NamedSize.Large, label);
            return label;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Color AppColor(string key)
        {
            // The cast throws if the stored resource is not a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
