/*
 * Keeps FieldValue and the inner entry's text in step in both directions. The syncing flag stops
 * each side's update from echoing back to the other. Typing marks a value as pending. Return
 * raises Completed and then Validate, while leaving the field with a pending value raises only
 * Validate; either way the handlers are awaited one after another and the base's changed flag is
 * set. TextChanged handlers may return replacement text, which is written back only under Enforce.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A labelled entry whose value is FieldValue. When the user finishes a value (return, or
    /// leaving the field after typing) it raises Completed and Validate with itself as sender.
    /// </summary>
    public class E2Field : EditableField
    {
        /// <summary>
        /// Raise awaits these handlers in turn and discards their bool results.
        /// </summary>
        public delegate Task<bool> ValidateHandler(object sender, EventArgs e);
        /// <summary>
        /// Returning null leaves the entry's text as it is.
        /// </summary>
        public delegate Task<string> TextChangedHandler(object sender, TextChangedEventArgs e);

        /// <summary>
        /// NotifyOnly leaves the text as typed; Enforce writes back the text that the TextChanged
        /// handler returns.
        /// </summary>
        public enum FormatCheckOptions
        {
            Enforce,
            NotifyOnly
        }

        /// <summary>
        /// With several handlers attached, invoking the delegate returns the last handler's task,
        /// so only that handler's text counts.
        /// </summary>
        public event TextChangedHandler TextChanged;
        public event ValidateHandler Completed;
        public event ValidateHandler Validate;

        /// <summary>
        /// The constructor also makes this the base class's field, so code that only knows
        /// EditableField reaches the same entry.
        /// </summary>
        public CustomEntry ValueEntry { get; } = new CustomEntry();
        public CustomLabel Label { get; } = new CustomLabel { TextColor = Color.DarkSlateGray };
        /// <summary>
        /// The drop-down button, shown by E2MFGField.DropDown; tapping it runs DropCommand.
        /// </summary>
        public View entryDrop = new Label { Text = "▼", IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 10, 0) };
        public ICommand DropCommand { get; set; }

        public Color ValueBackgroundColor { get; set; } = Color.WhiteSmoke;
        public Color LabelBackgroundColor { get; set; } = Color.Transparent;
        public Color ValueTextColor { get; set; } = Color.Black;
        public string LabelFont { get; set; } = "OpenSans-Bold";
        public double LabelFontSize { get; set; } = 14;
        /// <summary>
        /// Defaults to Enforce, the enum's first member.
        /// </summary>
        public FormatCheckOptions FormatCheck { get; set; }
        public object Data { get; set; }

        // Set while the entry and FieldValue are brought in line, so that only the user's typing
        // leaves a value pending.
        bool syncing;
        /// <summary>
        /// Set by the user's typing and cleared by Return or by leaving the field; it decides
        /// whether leaving the field validates.
        /// </summary>
        bool pending;

        public E2Field()
        {
            field = ValueEntry;
            // The TextColor setter runs only when assigned, so the default colour is applied here.
            ValueEntry.TextColor = ValueTextColor;
            ValueEntry.TextChanged += ValueEntry_TextChanged;
            ValueEntry.Completed += ValueEntry_Completed;
            ValueEntry.Unfocused += ValueEntry_Unfocused;

            var lifecycle = new ViewLifecycleEffect();
            // The effect's Loaded event drives the virtual hook, which subclasses override.
            lifecycle.Loaded += ViewLifecycleEffect_OnLoaded;
            Effects.Add(lifecycle);

            Content = new StackLayout
            {
                Spacing = 2,
                Children = { Label, new Grid { Children = { ValueEntry, entryDrop } } }
            };
        }

        /// <summary>
        /// TwoWay, so a bound source receives the user's typing. The callback runs only when the
        /// value actually changes.
        /// </summary>
        public static readonly BindableProperty FieldValueProperty = BindableProperty.Create(
            nameof(FieldValue), typeof(string), typeof(E2Field), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var self = (E2Field)bindable;
                if (!self.syncing)
                {
                    self.syncing = true;
                    // With syncing set, the entry's TextChanged handler neither writes FieldValue
                    // back nor marks the value pending; TextChanged subscribers still run.
                    self.ValueEntry.Text = (string)newValue;
                    self.syncing = false;
                }
            });

        public string FieldValue
        {
            get => (string)GetValue(FieldValueProperty);
            set => SetValue(FieldValueProperty, value);
        }

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            nameof(Keyboard), typeof(Keyboard), typeof(E2Field), Keyboard.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((E2Field)bindable).ValueEntry.Keyboard = (Keyboard)newValue);

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        /// <summary>
        /// There is no CLR property here, so it is set through SetValue. The same holds for
        /// IsPasswordProperty.
        /// </summary>
        public static readonly BindableProperty HideLabelProperty = BindableProperty.Create(
            "HideLabel", typeof(bool), typeof(E2Field), false,
            propertyChanged: (bindable, oldValue, newValue) => ((E2Field)bindable).Label.IsVisible = !(bool)newValue);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            "IsPassword", typeof(bool), typeof(E2Field), false,
            propertyChanged: (bindable, oldValue, newValue) => ((E2Field)bindable).ValueEntry.IsPassword = (bool)newValue);

        public string LabelText
        {
            get => Label.Text;
            set => Label.Text = value;
        }

        public string Font
        {
            get => LabelFont;
            // The chained assignment stores the font in LabelFont and applies it to the label in
            // one step.
            set => Label.FontName = LabelFont = value;
        }

        public double FontSize
        {
            get => LabelFontSize;
            set => Label.FontSize = LabelFontSize = value;
        }

        public Color TextColor
        {
            get => ValueTextColor;
            set => ValueEntry.TextColor = ValueTextColor = value;
        }

        /// <summary>
        /// A read-only field's entry is disabled; a drop-down can still fill it.
        /// </summary>
        public bool ReadOnly
        {
            get => !ValueEntry.IsEnabled;
            set => ValueEntry.IsEnabled = !value;
        }

        /// <summary>
        /// The binding set on the property, or null.
        /// </summary>
        public Binding GetBinding(BindableProperty property)
        {
            // Xamarin.Forms keeps it in an internal per-property context and offers no getter.
            object context = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { property });
            // Null when the property has no context yet, and also when the binding set on it is
            // not a Binding.
            return context?.GetType().GetField("Binding").GetValue(context) as Binding;
        }

        async void ValueEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This branch is the user's typing. FieldValue is set with syncing on, so the property
            // callback does not write the text back. Typing "12" leaves FieldValue "12" and
            // pending true.
            if (!syncing)
            {
                syncing = true;
                FieldValue = e.NewTextValue;
                syncing = false;
                pending = true;
            }
            if (TextChanged != null)
            {
                // The entry may change while this awaits, so the result is compared with the
                // entry's current text.
                string text = await TextChanged(this, e);
                if (FormatCheck == FormatCheckOptions.Enforce && text != null && text != ValueEntry.Text)
                {
                    // Writing the text back runs this handler again, updating FieldValue and
                    // calling TextChanged once more. Handlers must return stable text: an
                    // upper-casing handler turns "ab" into "AB", and on the second pass it returns
                    // "AB", which equals the entry, so the loop stops.
                    ValueEntry.Text = text;
                }
            }
        }

        protected async void ValueEntry_Completed(object sender, EventArgs e)
        {
            // Clearing pending first means an Unfocused that follows Return does not validate a
            // second time.
            pending = false;
            changed = true;
            // Every Completed handler finishes before any Validate handler starts.
            await Raise(Completed, e);
            await Raise(Validate, e);
        }

        protected async void ValueEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Only a value typed since the last finish validates, so passing through an unchanged
            // field raises nothing.
            if (pending)
            {
                pending = false;
                changed = true;
                await Raise(Validate, e);
            }
        }

        async Task Raise(ValidateHandler handlers, EventArgs e)
        {
            if (handlers == null)
            {
                return;
            }
            // GetInvocationList splits the multicast delegate so that each handler's task is
            // awaited. A direct call would hand back only the last handler's task.
            foreach (ValidateHandler handler in handlers.GetInvocationList())
            {
                await handler(this, e);
            }
        }

        /// <summary>
        /// Runs once the page holding the field first appears.
        /// </summary>
        protected virtual void ViewLifecycleEffect_OnLoaded(object sender, EventArgs e)
        {
        }
    }
}
