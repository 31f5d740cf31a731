// Stand-in for the I2 Localization asset (I2.Loc): the current language, a name such as "English"
// or "French", taken from the current UI culture until it is set.
using System.Globalization;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string language;

        public static string CurrentLanguage
        {
            get
            {
                if (language != null) return language;
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                return culture.Equals(CultureInfo.InvariantCulture) ? "English" : culture.EnglishName;
            }
            set => language = value;
        }
    }
}
