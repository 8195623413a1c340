/*
 * Turns a licence PDF stream into readable text and shows it in a scrollable white card over a
 * dimmed background, with Decline and Accept buttons under it. Setting PDFStream reads the whole
 * stream at once through ReadText. Where the stream can seek, it is then rewound so the caller can
 * read it again. The buttons only run whichever commands are set when clicked, and IsReadOnly
 * hides them.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// Shows the licence PDF it is handed, as the plain text that can be read out of it, with
    /// Decline and Accept buttons that run CancelCommand and AcceptCommand.
    /// </summary>
    public class PopupEULA : ContentView
    {
        readonly Label licenceText = new Label { TextColor = Color.Black, FontSize = 14 };
        readonly StackLayout buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 20 };
        /// <summary>
        /// The caption is looked up once, when the control is constructed.
        /// </summary>
        readonly LabelButton decline = new LabelButton { Text = (string)new TranslateExtension { Text = "ResponseOptions_DECLINE" }.ProvideValue(null), HeightRequest = 50, WidthRequest = 140, CornerRadius = 4 };
        readonly LabelButton accept = new LabelButton { Text = (string)new TranslateExtension { Text = "ResponseOptions_I_AGREE" }.ProvideValue(null), HeightRequest = 50, WidthRequest = 140, CornerRadius = 4 };
        Stream pdfStream;

        public ICommand AcceptCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// True hides the button row and false shows it again; with the default of false the
        /// buttons are visible.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            nameof(IsReadOnly), typeof(bool), typeof(PopupEULA), false,
            propertyChanged: (bindable, oldValue, newValue) => ((PopupEULA)bindable).buttons.IsVisible = !(bool)newValue);

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public PopupEULA()
        {
            // A null command makes the click do nothing.
            decline.Clicked += (sender, e) => CancelCommand?.Execute(null);
            accept.Clicked += (sender, e) => AcceptCommand?.Execute(null);
            buttons.Children.Add(decline);
            buttons.Children.Add(accept);

            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
            Content = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 10,
                Margin = new Thickness(25, 50),
                Content = new StackLayout
                {
                    Children = { new ScrollView { Content = licenceText, VerticalOptions = LayoutOptions.FillAndExpand }, buttons }
                }
            };
        }

        public Stream PDFStream
        {
            get => pdfStream;
            set
            {
                pdfStream = value;
                // Null clears the text; any other stream is read to its end here, and a stream
                // that cannot seek is left there.
                licenceText.Text = value == null ? "" : ReadText(value);
            }
        }

        /// <summary>
        /// The size of the document and the literal strings its text operators draw, taken from
        /// its plain and Flate-compressed streams.
        /// </summary>
        static string ReadText(Stream pdf)
        {
            var bytes = new MemoryStream();
            pdf.CopyTo(bytes);
            if (pdf.CanSeek)
            {
                pdf.Position = 0;
            }
            byte[] data = bytes.ToArray();
            // Latin-1 maps each byte to one char and back unchanged, so the bodies can be matched
            // with regexes and still be turned back into their exact bytes for inflating.
            string raw = Encoding.Latin1.GetString(data);
            // The first line always gives the size, e.g. "PDF, 1024 bytes" for a 1024-byte file,
            // even when no text is found.
            var text = new StringBuilder($"PDF, {data.Length} bytes\n");
            foreach (Match stream in Regex.Matches(raw, @"stream\r?\n(.*?)endstream", RegexOptions.Singleline))
            {
                string body = stream.Groups[1].Value;
                try
                {
                    // Latin-1 turns each char back into its byte, and the inflated bytes come out
                    // as text at one char per byte.
                    using (var inflater = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(body)), CompressionMode.Decompress))
                    using (var reader = new StreamReader(inflater, Encoding.Latin1))
                    {
                        body = reader.ReadToEnd();
                    }
                }
                catch (InvalidDataException)
                {
                    // Not compressed: read as it is.
                }
                // Matches the text-showing operators: an array before TJ (group 1), or a literal
                // string before Tj or ' (group 2). The lookbehind stops an escaped \) from ending
                // a string. Example: [(Hel)-20(lo)] TJ gives "Hello", since the spacing numbers
                // between the strings are dropped.
                foreach (Match line in Regex.Matches(body, @"\[(.*?)\]\s*TJ|\((.*?)(?<!\\)\)\s*(Tj|')", RegexOptions.Singleline))
                {
                    string drawn = line.Groups[1].Success
                        ? string.Concat(Regex.Matches(line.Groups[1].Value, @"\((.*?)(?<!\\)\)").Select(part => part.Groups[1].Value))
                        : line.Groups[2].Value;
                    // Each backslash escape keeps only the character after it, so \( gives ( and
                    // \\ gives \, while \101 becomes 101.
                    text.AppendLine(Regex.Replace(drawn, @"\\(.)", "$1"));
                }
            }
            return text.ToString();
        }
    }
}
