/*
 * Stores Xamarin.Forms images two ways: a clearable cache keyed by theme letter, and persisted
 * images keyed by settings key, including site images.
 */
using Xamarin.Forms;

namespace Veldafen.Site.Images
{
    public interface IImageDataRepo
    {
        ImageSource GetImage(string themeLetter);

        void SetImage(ImageSource image, string themeLetter);

        void ClearCache();

        void RemoveImage(string themeLetter);

        void SaveImage(string settingsKey, ImageSource image);

        ImageSource LoadImage(string settingsKey);

        void RemoveSiteImage(string siteImageSettingsKey);
    }
}
