// Phone stand-in: Xamarin.Forms' platform layer (what Xamarin.Forms.Platform.Android would provide):
// IPlatformServices, system resources, the Application.Properties store and rough native text measuring.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStub
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        readonly Action quit;

        public PlatformServices(MainLoop loop, Action quit)
        {
            this.loop = loop;
            this.quit = quit;
        }

        public bool IsInvokeRequired => !loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas the Android platform reports the phone's current dark
        /// or light mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Enqueue(action);

        public Ticker CreateTicker() => new LoopTicker(loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        /// <summary>
        /// Gives Color.Default for every name in this stub, whereas the Android platform looks the
        /// name up among the system's named colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                byte[] bytes = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(bytes);
            }
        }

        /// <summary>
        /// A fixed folder under the system temp path stands in for the application's isolated
        /// storage, and every run that uses this path shares it.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(Path.GetTempPath(), "device-stub-store"));

        /// <summary>
        /// Only prints the URI here, whereas the Android platform starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("[phone] open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            loop.After(interval, () =>
            {
                if (callback())
                    StartTimer(interval, callback);
            });
        }

        public void QuitApplication() => quit();

        /// <summary>What a native control would ask for: text sized roughly from its font size and length.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Estimates each size from the text length, the font size and fixed numbers for each
            // control type, whereas the Android platform measures the native view.
            switch (view)
            {
                case Label label:
                    return Text(label.FormattedText?.ToString() ?? label.Text, label.FontSize, widthConstraint, label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap);
                case Button button:
                    var inner = Text(button.Text, button.FontSize, double.PositiveInfinity, false).Request;
                    return new SizeRequest(new Size(inner.Width + 32, Math.Max(48, inner.Height + 20)));
                case Editor editor:
                    var lines = Text(editor.Text ?? editor.Placeholder, editor.FontSize, widthConstraint, true).Request;
                    return new SizeRequest(new Size(lines.Width + 16, lines.Height + 26));
                case InputView input:
                    double fontSize = input is Entry entry ? entry.FontSize : input is SearchBar search ? search.FontSize : 14;
                    var text = Text((input as Entry)?.Text ?? input.Placeholder, fontSize, double.PositiveInfinity, false).Request;
                    return new SizeRequest(new Size(Math.Max(text.Width, 40) + 16, text.Height + 26));
                case Picker picker:
                    return new SizeRequest(new Size(120, picker.FontSize * 1.2 + 26));
                case Switch _:
                    return new SizeRequest(new Size(51, 31));
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case ProgressBar _:
                    return new SizeRequest(new Size(100, 4));
                case Slider _:
                    return new SizeRequest(new Size(100, 40));
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
        }

        static SizeRequest Text(string text, double fontSize, double widthConstraint, bool wrap)
        {
            if (fontSize <= 0)
                fontSize = 14;
            double charWidth = fontSize * 0.55, lineHeight = fontSize * 1.2, width = 0;
            int lines = 0;
            foreach (string line in (text ?? "").Split('\n'))
            {
                double w = line.Length * charWidth;
                int n = 1;
                if (wrap && w > widthConstraint && widthConstraint > charWidth)
                {
                    n = (int)Math.Ceiling(w / widthConstraint);
                    w = widthConstraint;
                }
                width = Math.Max(width, Math.Min(w, widthConstraint));
                lines += n;
            }
            return new SizeRequest(new Size(Math.Ceiling(width), Math.Ceiling(lines * lineHeight)), new Size(charWidth, lineHeight));
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var styles = new ResourceDictionary();
            foreach (string key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                styles[key] = new Style(typeof(Label));
            return styles;
        }
    }

    /// <summary>Keeps Application.Current.Properties in a JSON file between runs, each value with its type.</summary>
    sealed class PropertiesFile : IDeserializer
    {
        readonly string path;

        public PropertiesFile(string path)
        {
            this.path = path;
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path));
                foreach (var item in saved)
                {
                    Type type = Type.GetType(item.Value[0]);
                    if (type != null)
                        properties[item.Key] = JsonSerializer.Deserialize(item.Value[1], type);
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var saved = new Dictionary<string, string[]>();
            foreach (var item in properties)
                if (item.Value != null)
                    saved[item.Key] = new[] { item.Value.GetType().AssemblyQualifiedName, JsonSerializer.Serialize(item.Value, item.Value.GetType()) };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(saved));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's private storage (Xamarin.Forms keeps its downloaded image cache there).</summary>
    sealed class FolderStore : IIsolatedStorageFile
    {
        readonly string root;

        public FolderStore(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class ScreenInfo : DeviceInfo
    {
        public ScreenInfo(double width, double height)
        {
            ScaledScreenSize = new Size(width, height);
            PixelScreenSize = new Size(width * 3, height * 3);
        }

        public override Size PixelScreenSize { get; }

        public override Size ScaledScreenSize { get; }

        /// <summary>
        /// Fixed at 3 here, with the pixel size derived from it, whereas on Android the density and
        /// screen size come from the display.
        /// </summary>
        public override double ScalingFactor => 3;
    }
}
