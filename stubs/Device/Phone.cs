// Phone stand-in: the phone as the user meets it. It starts the app on its main thread, shows the top layer
// (alert, popup, modal page or current page) as text and takes taps, typing, the return key, the back button
// and camera frames. The console program and the tests drive it through the same methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GoogleVisionBarCodeScanner;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.KeyboardHelper;

namespace DeviceStub
{
    public sealed class PhoneSettings
    {
        /// <summary>The file that keeps Application.Current.Properties between runs.</summary>
        public string PropertiesFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fendavik-phone", "properties.json");
        public string WiFiName = "Plant-WiFi";
        public double ScreenInches = 5.5;
        public double Width = 360;
        public double Height = 640;
        public bool CameraGranted = true;
        /// <summary>How long a command waits for the app to settle.</summary>
        public double TimeoutSeconds = 30;
    }

    /// <summary>What the user asked cannot be done on the screen as it is.</summary>
    public sealed class PhoneException : InvalidOperationException
    {
        public PhoneException(string message) : base(message)
        {
        }
    }

    public sealed class Phone
    {
        static Phone active;

        readonly List<object> dialogs = new List<object>();
        readonly Dictionary<Element, string> names = new Dictionary<Element, string>();
        readonly HashSet<Page> hooked = new HashSet<Page>();
        Page shown;
        NavigationPage navigation;
        VisualElement focused;
        Action lift; // a finger left on a slider's thumb, lifted at the next command

        public Phone(PhoneSettings settings = null)
        {
            Settings = settings ?? new PhoneSettings();
            Loop = new MainLoop();
            Loop.Crashed += OnCrash;
        }

        public PhoneSettings Settings { get; }
        public MainLoop Loop { get; }
        public Application App { get; private set; }
        /// <summary>Exceptions the app let through to the main loop.</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        /// <summary>Set by each navigation, cleared by Screen().</summary>
        public bool Changed { get; private set; }
        /// <summary>The app has quit or was left with the back button.</summary>
        public bool Closed { get; private set; }

        TimeSpan Timeout => TimeSpan.FromSeconds(Settings.TimeoutSeconds);

        /// <summary>Starts the app (FendaVik.App unless another is given) and waits for it to settle.</summary>
        public void Start(Func<Application> createApp = null)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync(false).Wait();
            active = this;
            Device.PlatformServices = new PlatformServices(Loop, () => { App?.SendSleep(); Closed = true; });
            // Xamarin.Forms keeps the first animation clock it is given: this phone's animations tick on its own loop.
            typeof(Ticker).GetProperty(nameof(Ticker.Default)).SetValue(null, Device.PlatformServices.CreateTicker());
            Device.Info = new ScreenInfo(Settings.Width, Settings.Height);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(Settings.PropertiesFile));
            AppServices.Register(Settings);
            // Alerts and action sheets are only kept in the dialogs list and printed by Render.
            // Nothing answers them until a Tap or Back does, where a phone would show a native
            // dialog.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => { if (active == this) Show(args); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => { if (active == this) Show(args); });
            PopupNavigation.Instance.Pushed += (sender, popup) => { if (active == this) OnPopup(popup, true); };
            PopupNavigation.Instance.Popped += (sender, popup) => { if (active == this) OnPopup(popup, false); };
            Loop.Invoke(() =>
            {
                App = createApp != null ? createApp() : new FendaVik.App();
                Application.Current = App;
                App.ModalPushed += (sender, e) => Navigated();
                App.ModalPopped += (sender, e) => Navigated();
                App.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) Navigated(); };
                App.SendStart();
                Navigated();
            });
            Settle();
        }

        public string Screen()
        {
            Changed = false;
            string text = null;
            Loop.Invoke(() => text = Render());
            return text;
        }

        public void Tap(string target)
        {
            Act(() =>
            {
                if (dialogs.Count > 0)
                {
                    Answer(target);
                    return;
                }
                Element element = Find(target);
                // Touchable only walks up through the element and its parents. There is no
                // hit-testing by position, so a view covered by another still takes the tap. A
                // view that handles nothing passes the tap to the first handling view inside it,
                // not to whatever lies under the finger.
                if (!Touchable(element))
                    throw new PhoneException(target + " does not take touches");
                Press(element);
            });
        }

        public void Type(string target, string text)
        {
            Act(() =>
            {
                Element found = Find(target);
                if (found is SfRangeSlider slider)
                {
                    lift = slider.DragTo(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                }
                var input = InputIn<InputView>(found, target);
                if (!input.IsEnabled || input.IsReadOnly)
                    throw new PhoneException(target + " does not take typing");
                SetFocus(input, true);
                // The whole text is set in one step between focus and unfocus, so TextChanged
                // fires once with the full value rather than once per key as on a phone's
                // keyboard.
                input.Text = text;
                SetFocus(input, false);
            });
        }

        public void Enter(string target)
        {
            Act(() =>
            {
                var entry = InputIn<Entry>(Find(target), target);
                SetFocus(entry, true);
                SetFocus(entry, false);
                ((IEntryController)entry).SendCompleted();
            });
        }

        /// <summary>The field itself, or the first field inside a named control.</summary>
        static T InputIn<T>(Element found, string target) where T : InputView
        {
            return found as T ?? found.Descendants().OfType<T>().FirstOrDefault(x => Visible(x))
                ?? throw new PhoneException(target + " is not a field to type in");
        }

        public void Back()
        {
            Act(() =>
            {
                if (dialogs.Count > 0)
                    Answer(null);
                else if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    if (!PopupNavigation.Instance.PopupStack.Last().SendBackButtonPressed())
                        PopupNavigation.Instance.PopAsync();
                }
                else if (App.MainPage.Navigation.ModalStack.Count > 0)
                {
                    if (!App.MainPage.Navigation.ModalStack.Last().SendBackButtonPressed())
                        App.MainPage.Navigation.PopModalAsync();
                }
                else if (!App.MainPage.SendBackButtonPressed())
                {
                    // Leaving the app this way only sends Sleep and marks the phone closed.
                    // Nothing is torn down, and every later command is refused by Act.
                    App.SendSleep();
                    Closed = true;
                }
            });
        }

        /// <summary>The next camera frame: an image file held in front of the camera.</summary>
        public void Camera(string path)
        {
            byte[] frame = File.ReadAllBytes(path);
            Act(() => AppServices.ShowCamera(frame));
        }

        public void Wait(double seconds)
        {
            if (lift != null)
                Act(() => { });
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        public void Quit()
        {
            Act(() =>
            {
                App.SendSleep();
                Closed = true;
            });
        }

        /// <summary>Runs one console command and returns what the screen shows afterwards.</summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            string rest = line.Trim().Length > verb.Length ? line.Trim().Substring(verb.Length).Trim() : "";
            switch (verb)
            {
                case "": case "screen": break;
                case "tap": Tap(rest); break;
                case "type":
                    if (words.Length < 2)
                        throw new ArgumentException("type NAME TEXT");
                    Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "enter": Enter(rest); break;
                case "back": Back(); break;
                case "camera": Camera(rest); break;
                case "wait": Wait(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "quit": Quit(); break;
                default: throw new ArgumentException("commands: tap NAME|TEXT, type NAME TEXT, enter NAME, back, camera FILE, wait SECONDS, screen, quit");
            }
            return Closed ? "(the app is closed)" : Screen();
        }

        void Act(Action action)
        {
            if (Closed)
                throw new PhoneException("the app is closed");
            Action held = lift;
            lift = null;
            try
            {
                Loop.Invoke(held == null ? action : held + action);
            }
            catch (Exception e) when (!(e is PhoneException))
            {
                OnCrash(e);
            }
            Settle();
        }

        void OnCrash(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("[phone] app error: " + e);
        }

        void Settle()
        {
            if (!Loop.WaitIdle(Timeout))
                Console.Error.WriteLine("[phone] the app is still busy after " + Settings.TimeoutSeconds + " s");
        }

        // Navigation: the top page gets Appearing, the one it covers Disappearing, and the screen's size.
        void Navigated()
        {
            var main = App.MainPage as NavigationPage;
            if (main != navigation)
            {
                if (navigation != null)
                {
                    navigation.Pushed -= OnNavigationChanged;
                    navigation.Popped -= OnNavigationChanged;
                    navigation.PoppedToRoot -= OnNavigationChanged;
                }
                navigation = main;
                if (main != null)
                {
                    main.Pushed += OnNavigationChanged;
                    main.Popped += OnNavigationChanged;
                    main.PoppedToRoot += OnNavigationChanged;
                }
            }
            Page top = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (top is IPageContainer<Page> container && container.CurrentPage != null)
                top = container.CurrentPage;
            if (top != shown)
            {
                Page old = shown;
                shown = top;
                old?.SendDisappearing();
                if (top != null)
                {
                    Enable(App.MainPage);
                    Hook(top);
                    top.SendAppearing();
                    Lay(top);
                }
            }
            Changed = true;
        }

        void OnNavigationChanged(object sender, NavigationEventArgs e) => Navigated();

        void OnPopup(PopupPage popup, bool pushed)
        {
            Loop.Invoke(() =>
            {
                if (pushed)
                {
                    Hook(popup);
                    popup.SendAppearing();
                    Lay(popup);
                }
                else
                    popup.SendDisappearing();
                Changed = true;
            });
        }

        /// <summary>A page on screen: it and whatever is added to it later are live.</summary>
        void Hook(Page page)
        {
            if (hooked.Add(page))
                page.DescendantAdded += (sender, e) => Enable(e.Element);
            Enable(page);
        }

        void Show(object dialog)
        {
            dialogs.Add(dialog);
            Changed = true;
        }

        void Answer(string button)
        {
            object dialog = dialogs.Last();
            if (dialog is AlertArguments alert)
            {
                if (button != null && !Same(button, alert.Accept) && !Same(button, alert.Cancel))
                    throw new PhoneException("the alert has no button " + button);
                dialogs.Remove(dialog);
                alert.SetResult(button != null && alert.Accept != null && Same(button, alert.Accept));
            }
            else
            {
                var sheet = (ActionSheetArguments)dialog;
                var choices = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null);
                string choice = button == null ? sheet.Cancel : choices.FirstOrDefault(b => Same(b, button));
                if (button != null && choice == null)
                    throw new PhoneException("the choices have no " + button);
                dialogs.Remove(dialog);
                sheet.SetResult(choice);
            }
            Changed = true;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        // What a platform renderer does for each element: marks it live and answers its focus requests.
        void Enable(Element root)
        {
            foreach (Element element in new[] { root }.Concat(root.Descendants()))
                if (element is VisualElement view && !view.IsPlatformEnabled)
                {
                    view.IsPlatformEnabled = true;
                    view.FocusChangeRequested += (sender, e) =>
                    {
                        // Every focus request is granted, even for a disabled or hidden element,
                        // whereas a native view can refuse focus.
                        SetFocus(view, e.Focus);
                        e.Result = true;
                    };
                }
        }

        void SetFocus(VisualElement view, bool on)
        {
            if (on && focused != null && focused != view)
                SetFocus(focused, false);
            focused = on ? view : focused == view ? null : focused;
            if (view.IsFocused != on)
                ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, on);
        }

        void Lay(Page page)
        {
            bool bar = page.Parent is NavigationPage parent && parent.Pages.Contains(page) && NavigationPage.GetHasNavigationBar(page);
            // The navigation bar is taken as a fixed 56 units tall. Nothing is taken off the
            // configured screen for a status bar or the on-screen keyboard.
            page.Layout(new Rectangle(0, bar ? 56 : 0, Settings.Width, Settings.Height - (bar ? 56 : 0)));
        }

        Page Layer()
        {
            return (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? shown;
        }

        // The screen as text: the visible elements of the top layer, in order, with their names.
        string Render()
        {
            if (Closed)
                return "(the app is closed)";
            Page page = Layer();
            var text = new StringBuilder();
            if (page == null)
                return "(no page)";
            Lay(page);
            names.Clear();
            Name(page);
            text.AppendLine("== " + page.GetType().Name.Split('`')[0] + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"") + (page.IsBusy ? " (busy)" : ""));
            foreach (Element child in Children(page))
                Walk(child, 1, text);
            if (focused != null && focused.IsVisible && focused is InputView && KeyboardEffect.GetEnableKeyboard(focused))
                text.AppendLine("(keyboard shown for " + NameOf(focused) + ")");
            foreach (object dialog in dialogs)
            {
                if (dialog is AlertArguments alert)
                    text.AppendLine("!! alert \"" + alert.Title + "\": \"" + alert.Message + "\" " + Buttons(alert.Accept, alert.Cancel));
                else if (dialog is ActionSheetArguments sheet)
                    text.AppendLine("!! choose \"" + sheet.Title + "\": " + Buttons(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray()));
            }
            return text.ToString();
        }

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        void Walk(Element element, int depth, StringBuilder text)
        {
            if (!Visible(element) || ScrolledAway(element))
                return;
            Name(element);
            string line = Describe(element, out bool inside);
            if (ListOf(element) != null && element.BindingContext != element.Parent.BindingContext)
                line = "- item" + (line == null ? "" : ": " + line);
            if (line != null)
                text.Append(' ', depth * 2).AppendLine(line);
            if (inside)
                foreach (Element child in Children(element))
                    Walk(child, line != null ? depth + 1 : depth, text);
        }

        static bool Visible(Element element)
        {
            return !(element is VisualElement view) || (view.IsVisible && view.Opacity > 0.01);
        }

        /// <summary>A part of a scroll view's content above what the scroll view shows.</summary>
        static bool ScrolledAway(Element element)
        {
            // Only content that has scrolled off the top is left out. Elements below the scroll
            // view's bottom edge still appear in the text, though a phone screen would not show
            // them.
            return element is VisualElement view && view.Parent?.Parent is ScrollView scroll && scroll.ScrollY > 0 && view.Y + view.Height <= scroll.ScrollY;
        }

        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            // A plain list view shows its rows: the views of its cells.
            if (element is ListView rows)
                children = rows.TemplatedItems.OfType<ViewCell>().Select(x => (Element)x.View).ToList();
            return children.OrderBy(c => c is VisualElement v && v.Width >= 0 ? Math.Round(v.Y) : 0).ThenBy(c => c is VisualElement v && v.Width >= 0 ? v.X : 0).ToList();
        }

        static SfListView ListOf(Element element)
        {
            for (Element e = element.Parent; e != null && !(e is Page); e = e.Parent)
                if (e is SfListView list)
                    return list;
            return null;
        }

        /// <summary>One line for an element that shows something, null for a plain container.</summary>
        string Describe(Element element, out bool inside)
        {
            string line = Describe(element, out inside, out bool tappable);
            return tappable ? (line == null ? "(tap)" : line + " (tap)") : line;
        }

        string Describe(Element element, out bool inside, out bool tappable)
        {
            inside = false;
            tappable = element is View touched && touched.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string name = names.TryGetValue(element, out string n) ? n + ": " : "";
            string state = element is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case View view when ButtonOf(view) != null:
                    return "[" + name + Texts(view) + "]" + state;
                case Button button:
                    return "[" + name + button.Text + "]" + state;
                case Label label:
                    string words = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(words) ? null : name + "\"" + words + "\"";
                case InputView input:
                    string shown = input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(input.Text) ? new string('*', input.Text.Length) : input.Text;
                    return name + "entry " + (string.IsNullOrEmpty(shown) && !string.IsNullOrEmpty(input.Placeholder) ? "(" + input.Placeholder + ")" : "\"" + shown + "\"") + state
                        + (KeyboardEffect.GetEnableKeyboard(input) ? "" : " (no keyboard)") + (input.IsFocused ? " (focused)" : "");
                case Switch toggle:
                    return name + "switch " + (toggle.IsToggled ? "on" : "off") + state;
                case CheckBox check:
                    return name + "checkbox " + (check.IsChecked ? "checked" : "unchecked") + state;
                case Picker picker:
                    return name + "picker \"" + picker.SelectedItem + "\"" + state;
                case SfRangeSlider slider:
                    return name + "slider " + slider.Value + state;
                case CameraView _:
                    return name + "camera" + (Methods.IsTorchOn() ? " (torch on)" : "");
                case ActivityIndicator busy:
                    return busy.IsRunning ? name + "(busy)" : null;
                case Image image:
                    return name + "image " + Source(image.Source);
                case View view when Svg(view) is string svg:
                    return name + svg;
            }
            inside = true;
            return name == "" || !tappable ? null : name.TrimEnd(' ', ':') + state;
        }

        string Texts(Element element)
        {
            var parts = new List<string>();
            void Add(Element parent)
            {
                foreach (Element child in ((IElementController)parent).LogicalChildren)
                    if (Visible(child))
                    {
                        parts.Add(child is Label label ? label.FormattedText?.ToString() ?? label.Text : Svg(child));
                        Add(child);
                    }
            }
            Add(element);
            parts.Add(parts.Any(p => !string.IsNullOrEmpty(p)) ? null : Svg(element));
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)).Distinct());
        }

        /// <summary>An SVG by its file name (FendaVik.Assets.Common.Camera.svg shows as svg Camera.svg) and drawn text.</summary>
        static string Svg(Element element)
        {
            if (!(Property(element, "SVGImageName") is string resource))
                return null;
            string[] parts = resource.Split('.');
            string text = Property(element, "DynamicImageText") as string;
            return "svg " + (parts.Length > 2 ? string.Join(".", parts.Skip(parts.Length - 2)) : resource) + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"");
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return "(none)";
                default: return "(" + source.GetType().Name + ")";
            }
        }

        static object Property(object target, string name) => target.GetType().GetProperty(name)?.GetValue(target);

        /// <summary>The touch layer of the app's layered buttons.</summary>
        static Button ButtonOf(Element view) => (view as IxreVo.ViewButtonBase)?._button;

        // Names: x:Name from each name scope, else the field that holds the element.
        // A control's parts are named after the control: Server.ValueEntry.
        void Name(Element element)
        {
            string prefix = !(element is Page) && names.TryGetValue(element, out string own) ? own + "." : "";
            void Add(object value, string name)
            {
                if (value is Element part && part != element && !names.ContainsKey(part))
                    names[part] = prefix + name;
            }
            if (NameScope.GetNameScope(element) is NameScope scope)
                foreach (var pair in (Dictionary<string, object>)typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scope))
                    Add(pair.Value, pair.Key);
            for (Type type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType))
                        Add(field.GetValue(element), field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name);
        }

        string NameOf(Element element) => names.TryGetValue(element, out string name) ? name : element.GetType().Name;

        // Finding what the user means: a name first, then the text shown.
        Element Find(string target)
        {
            Page page = Layer() ?? throw new PhoneException("no page is shown");
            Lay(page);
            names.Clear();
            var shown = new List<Element>();
            Collect(page, shown);
            Element found = shown.FirstOrDefault(e => names.TryGetValue(e, out string n) && n == target)
                ?? shown.FirstOrDefault(e => Text(e) == target)
                ?? shown.FirstOrDefault(e => Same(Text(e), target) || (names.TryGetValue(e, out string n) && Same(n, target)));
            return found ?? throw new PhoneException("nothing on the screen is named or reads \"" + target + "\"");
        }

        void Collect(Element element, List<Element> shown)
        {
            if (!Visible(element))
                return;
            Name(element);
            shown.Add(element);
            Describe(element, out bool inside);
            if (inside)
                foreach (Element child in Children(element))
                    Collect(child, shown);
        }

        string Text(Element element)
        {
            switch (element)
            {
                case View view when ButtonOf(view) != null: return Texts(view);
                case Button button: return button.Text;
                case Label label: return label.FormattedText?.ToString() ?? label.Text;
                case InputView input: return input.Placeholder;
                default: return Svg(element)?.Substring(4);
            }
        }

        static bool Touchable(Element element)
        {
            for (Element e = element; e is VisualElement view; e = e.Parent)
                if (!view.IsVisible || (e != element && !view.IsEnabled) || (view.InputTransparent && (e == element || !(e is Layout layout) || layout.CascadeInputTransparent)))
                    return false;
            return true;
        }

        // A touch goes to the element, else to the nearest ancestor that handles touches.
        void Press(Element element)
        {
            SfListView list = ListOf(element);
            View item = null;
            for (Element e = element; list != null && e != list; e = e.Parent)
                if (e.BindingContext != e.Parent.BindingContext)
                    item = (View)e;
            for (Element e = element; e is View view && e != list; e = e.Parent)
            {
                Action touch = Handler(view, list, item);
                if (touch == null)
                    continue;
                if (!view.IsEnabled)
                    throw new PhoneException(NameOf(view) + " is disabled");
                touch();
                return;
            }
            // A touch on a container lands on what it holds.
            if (list == null && element.Descendants().OfType<View>().FirstOrDefault(x => Visible(x) && Touchable(x) && Handler(x, null, null) != null) is View inner)
                Press(inner);
            else if (element.Descendants().OfType<InputView>().FirstOrDefault(x => Visible(x)) is InputView field && field.IsEnabled)
                SetFocus(field, true);
            else
                throw new PhoneException(NameOf(element) + " does nothing when tapped");
        }

        Action Handler(View view, SfListView list, View item)
        {
            // The touch layer of a layered button gets only Pressed and Released, with no Clicked,
            // whereas a tap on a real Button raises all three.
            if (ButtonOf(view) is Button inner)
                return () =>
                {
                    ((IButtonController)inner).SendPressed();
                    ((IButtonController)inner).SendReleased();
                };
            if (view is Button button)
                return () =>
                {
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                };
            if (view.Parent is ViewCell cell && cell.Parent is ListView cells)
                return () => cells.NotifyRowTapped(cells.TemplatedItems.IndexOf(cell), cell);
            if (view is Switch toggle)
                return () => toggle.IsToggled = !toggle.IsToggled;
            if (view is CheckBox check)
                return () => check.IsChecked = !check.IsChecked;
            if (view is InputView)
                return () => SetFocus(view, true);
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0 && view != item)
                return null;
            return () =>
            {
                // For a row of an SfListView, the row's BindingContext is set as the selected item
                // before the tap gestures run. The list's own tap events are not raised here as
                // they would be on a phone.
                if (item != null)
                    list.SelectedItem = item.BindingContext;
                foreach (var tap in taps)
                    tap.SendTapped(view);
            };
        }
    }
}
