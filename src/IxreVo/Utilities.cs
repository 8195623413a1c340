using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxreVo
{
    public class E2ConnectionCompany
    {
        public string Code { get; set; }
        public string Name { get; set; }
        
        /// <summary>
        /// Used to know if the application could use the database
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Used to know which company to use for conections
        /// </summary>
        public bool IsDefault { get; set; }

    }

    public static class Utilities
    {
        /// <summary>
        /// Compares an object to another Json Object
        /// </summary>
        /// <param name="obj">First object to Compare</param>
        /// <param name="another">Second object to Compare</param>
        /// <returns>True if both are the same</returns>
        public static bool JsonCompare(this object obj, object another)
        {
            // Two nulls are equal here because of the reference check; one null against a value is
            // unequal.
            if (ReferenceEquals(obj, another)) return true;
            if ((obj == null) || (another == null)) return false;
            // The runtime types must match exactly, so a base instance never equals a derived one
            // even with identical JSON.
            if (obj.GetType() != another.GetType()) return false;

            var objJson = JsonConvert.SerializeObject(obj);
            var anotherJson = JsonConvert.SerializeObject(another);

            // The comparison depends on property order and formatting in the serialized text, not
            // on value equality of the members.
            return objJson == anotherJson;
        }


        /// <summary>
        /// Android font scalar command
        /// </summary>
        /// <param name="requestedSize"></param>
        /// <returns></returns>
        public static double AndroidGetFontSize(double requestedSize)
        {
            // A FontScale of 1 leaves the size unchanged; 14 returns 14.
            return requestedSize * AndroidConstants.FontScale;
        }

        /// <summary>
        /// IOS font scalar command
        /// </summary>
        /// <param name="requestedSize"></param>
        /// <returns></returns>
        public static float IOSGetFontSize(double requestedSize)
        {
            return (float)(requestedSize * IOSConstants.FontScale);
        }

        /// <summary>
        /// Android line spacing scalar command
        /// </summary>
        /// <param name="requestedSpacing"></param>
        /// <returns></returns>
        public static float AndroidGetLineSpacing(string requestedSpacing = "")
        {
            // An empty or null argument gives 8; a non-numeric string throws a FormatException
            // from Convert.ToSingle.
            return (string.IsNullOrEmpty(requestedSpacing) ? AndroidConstants.DefaultLineSpacing : Convert.ToSingle(requestedSpacing)) * AndroidConstants.LineSpacingScale;
        }

        /// <summary>
        /// IOS line spacing scalar command
        /// </summary>
        /// <param name="requestedSpacing"></param>
        /// <returns></returns>
        public static float IOSGetLineSpacing(string requestedSpacing = "")
        {
            return (string.IsNullOrEmpty(requestedSpacing) ? IOSConstants.DefaultLineSpacing : Convert.ToSingle(requestedSpacing)) * IOSConstants.LineSpacingScale;
        }

        /// <summary>
        /// Returns the dictionary value corresponding to the supplied key
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <remarks>
        /// Will return a string as Empty (an assigned, but empty string) or an int as 0.  
        /// Could cause issues if used with some types, but not expected for our purposes here in IxreVo
        /// </remarks>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            // Initialize the default value
            TValue defaultValue = default(TValue);

            // Extra step to return an assigned, but empty value, if needed
            if (typeof(TValue) == typeof(string))
            {
                // For string values a missing key gives string.Empty instead of null; for other
                // types it gives default, such as 0.
                defaultValue = (TValue)(object)string.Empty;
            }

            // Look for the provided key.  If found, return the value for it.
            if (dictionary.ContainsKey(key))
            {
                defaultValue = dictionary[key];
            }

            // Return the captured value
            return defaultValue;
        }

        /// <summary>
        /// Does this string exactly match the supplied string (in any letter case)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="matchstring"></param>
        /// <returns></returns>
        public static bool Matches(this string s, string matchstring)
        {
            // Ordinal comparison without case; two nulls match, and null against any string does
            // not.
            return string.Compare(s, matchstring, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Does this string NOT exactly match the supplied string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="matchstring"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static bool DiffersFrom(this string s, string matchstring, bool ignoreCase = false)
        {
            bool valuesDiffer = false;

            if (ignoreCase == true)
            {
                valuesDiffer = string.Compare(s, matchstring, StringComparison.OrdinalIgnoreCase) != 0;
            }
            else
            {
                // Without ignoreCase this uses the culture-sensitive, case-sensitive comparison of
                // string.Compare.
                valuesDiffer = string.Compare(s, matchstring) != 0;
            }

            return valuesDiffer;
        }

        /// <summary>
        /// Does this string match the supplied string?  Case INSENSITIVE
        /// </summary>
        /// <param name="s"></param>
        /// <param name="matchstring"></param>
        /// <returns></returns>
        public static bool DiffersFrom(this string s, string matchstring)
        {
            // Calls with two arguments bind to this overload, so they ignore case even though the
            // other overload's default is case-sensitive.
            return string.Compare(s, matchstring, StringComparison.OrdinalIgnoreCase) != 0;
        }

        /// <summary>
        /// Focuses the input if the platform is iOS
        /// </summary>
        /// <param name="input"></param>
        public static void FocusInput(CustomEntry input)
        {
            // The result is discarded, but the cast still throws if the first page or its binding
            // context is of a different type.
            _ = (AppData)((NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0]).BindingContext;
            bool useBarcodeScanner = false;
            string key = "UsingScanner";
            if (Application.Current.Properties.ContainsKey(key))
                useBarcodeScanner = bool.Parse((string)Application.Current.Properties[key]);

            // Focus is set on iOS, and on any platform when the scanner flag is on; the
            // non-short-circuit | evaluates both sides.
            if (Device.RuntimePlatform == "iOS" | useBarcodeScanner)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    input.Focus();
                });
            }
        }

        /// <summary>
        /// Check if a string has a value
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        /// <example><![CDATA[
        /// var str = "";
        /// bool hasValue = str.HasValue();
        /// ]]></example>
        public static bool HasValue(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Does this string contain the specified string?  Case INSENSITIVE
        /// </summary>
        /// <param name="s"></param>
        /// <param name="matchString"></param>
        /// <returns></returns>
        public static bool HasMatch(this string s, string matchString)
        {
            // Throws when either string is null; an empty matchString always matches.
            return s.IndexOf(matchString, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Determines if the dictionary contains the key and has a value associated with it
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool HasValueFor<T>(this Dictionary<string, object> collection, string key)
        {
            bool hasValue = collection.Keys.Contains(key) && collection[key] != null;

            // For string only, a present but empty value counts as having no value.
            if (hasValue && typeof(T) == typeof(string))
            {
                hasValue = !string.IsNullOrEmpty((string)collection[key]);
            }

            return hasValue;
        }

        /// <summary>
        /// Extension to use in Dictionary (or any other) to update a value in the Dictionary
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="target"></param>
        /// <param name="key"></param>
        /// <param name="newValue"></param>
        public static void Update<T1, T2>(this Dictionary<T1, T2> target, T1 key, T2 newValue)
        {
            // Removing first and then adding gives an insert-or-replace without a duplicate-key
            // exception.
            if (target.ContainsKey(key))
            {
                target.Remove(key);
            }

            target.Add(key, newValue);
        }

        /// <summary>
        /// Returns the error information from the system
        /// </summary>
        /// <param name="e">System exception</param>
        /// <param name="lengthLimit">The maximum number of characters to be returned</param>
        /// <returns>Error and stack trace</returns>
        public static string GetErrorInfo(Exception e, string preamble = "", int lengthLimit = 2000)
        {
            System.Text.StringBuilder message = new System.Text.StringBuilder();

            // A null preamble is not equal to string.Empty, so it still appends "::".
            if (preamble != string.Empty)
            {
                message.Append(preamble);
                message.Append("::");
            }

            //Exception messages
            string truncationString = "...";
            // Only the outer exception's stack trace is kept, because e is reassigned to inner
            // exceptions in the loop.
            string stackTrace = e.StackTrace;

            // The loop stops at the first exception with an empty message. The limit is checked
            // only after appending, so a long message can exceed lengthLimit before "..." is
            // added.
            while (e != null && e.Message != string.Empty && message.Length < lengthLimit)
            {
                message.Append(e.Message);

                if (message.Length < lengthLimit)
                {
                    message.Append("::");
                }
                else
                {
                    message.Append(truncationString);
                    break;
                }

                e = e.InnerException;
            }

            // The stack trace and the timestamp are appended after the limit check, so the result
            // can be much longer than lengthLimit.
            message.Append(Environment.NewLine + "Stack Trace: " + stackTrace);
            message.Append(Environment.NewLine + "--- " + DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss fff'ms'"));

            return message.ToString();
        }

        /// <summary>
        /// Shows the base prompt only dialog
        /// </summary>
        public static async Task ShowPromptDialog(string title, string message)
        {
            PromptDialog prompt = new PromptDialog(title, message, null);
            var promptDialog = new PopupDialog<string>(prompt, false, false);

            prompt.OptionEventHandler += (str, obj) =>
            {
                // SetResult throws if the handler runs a second time, because the completion
                // source can be completed only once.
                promptDialog.PageClosedTaskCompletionSource.SetResult((string)str);
            };

            await PopupNavigation.Instance.PushAsync(promptDialog);

            await promptDialog.PageClosedTask;

            // The popup is popped only if one is still open, since the dialog may already have
            // been closed.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }

    /// <summary>
    /// Base Result object for all service responses
    /// </summary>
    /// <typeparam name="T">The type of the response data</typeparam>
    public class StatusResult<T>
    {
        /// <summary>
        /// Whether to continue Main Workflow
        /// </summary>
        public bool Continue;

        /// <summary>
        /// The returning generic from the service
        /// </summary>
        public T Result;
    }
}
