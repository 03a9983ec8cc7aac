using System.Globalization;

namespace Veldafen.Services.Constants
{
    /// <summary>
    /// The culture the controllers' dates are written and read in, whatever the phone's language.
    /// </summary>
    public static class Locale
    {
        public static readonly CultureInfo UnitedStatesEnglishCulture = CultureInfo.GetCultureInfo("en-US");
        public static readonly DateTimeFormatInfo UnitedStatesEnglishDateTimeFormat = UnitedStatesEnglishCulture.DateTimeFormat;
    }
}
