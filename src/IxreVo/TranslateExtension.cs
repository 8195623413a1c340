/*
 * XAML markup extension that looks up Text in the assembly's Languages resources. The lookup uses
 * the culture stored under "currentLanguage" in the application properties. When no translation
 * exists, Text itself is returned.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;

        public TranslateExtension()
        {
            this.ResourceId = Assembly.GetExecutingAssembly().GetName().Name + ".Resx.Languages";
            // The resource manager is static, so only the first instance creates it and all later
            // instances share it.
            if (ResMgr == null)
                ResMgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

            // The culture is fixed when the instance is created. A missing property key throws,
            // and so does a null value.
            var currentLang = Application.Current.Properties["currentLanguage"] as string;
            ci = new CultureInfo(currentLang);
        }

        public string Text { get; set; }
        public bool UpperCase { get; set; } = false;

        private static ResourceManager ResMgr;
        private string ResourceId = string.Empty;

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // A missing resource gives null, which falls back to the key text below.
            string translation = TranslateExtension.ResMgr?.GetString(Text, ci);

            if (translation == null)
                translation = Text;

            // ToUpper uses the current thread culture, not ci.
            if (UpperCase)
                translation = translation.ToUpper();

            return translation;
        }
    }
}
