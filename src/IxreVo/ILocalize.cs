/*
 * Declares one method that applies a given CultureInfo as the locale.
 */
using System.Globalization;

namespace IxreVo
{
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);
    }
}
