using Xamarin.Forms;

namespace Veldafen.Services.Constants
{
    /// <summary>
    /// App-wide limits, delays and colours. The two limits start at the Veldafen Two values
    /// (the system type Globals starts with); VeldafenSystemTypeService sets them per system type.
    /// </summary>
    public static class VeldafenConstants
    {
        public static int MaxNumberOfThemes { get; set; } = 40;
        public static int MaxNumberOfGroupsInTheme { get; set; } = 250;

        /// <summary>
        /// How long the busy view stays up after a theme is turned on.
        /// </summary>
        public const int TurnOnThemeDelayMilliseconds = 1000;

        /// <summary>
        /// Hue and saturation of an unused colour slot: the grey (180, 0) that ColorData fills
        /// empty slots with.
        /// </summary>
        public static readonly (int, int) UnusedColorHueSaturationCombo = (180, 0);

        public static readonly Color ScheduleDayOnBackgroundColor = Color.FromHex("#EE7623");
        public static readonly Color ScheduleDayOffBackgroundColor = Color.White;

        /// <summary>
        /// Joined with an object key of the firmware bucket (veldafen-firmware-prod, us-east-1) to
        /// form the file's URL.
        /// </summary>
        public const string S3BucketUrlPrefix = "https://veldafen-firmware-prod.s3.amazonaws.com/";

        /// <summary>
        /// Attempt n (from 0) of a controller command waits n times this before it is sent.
        /// </summary>
        public const int RetryBackoffFactorMilliseconds = 500;
    }
}
