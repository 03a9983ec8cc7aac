/*
 * Describes the fixed add-favorite tile shown alongside real favorite tiles. It has no image and
 * no underlying theme, and uses a constant letter and index.
 */
using Veldafen.Site.Images;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Site.Favorites.Tile
{
    public class AddFavoriteTileViewModel : IFavoriteTile, IHaveAnImage
    {
        private const int ADD_BUTTON_INDEX = -1;
        /// <summary>
        /// FavoritesRepo finds this tile by comparing Letter to this constant and strips it out
        /// before saving favorites.
        /// </summary>
        public const string ADD_FAVORITE_THEME_LETTER = "+";

        public string SpinnerText
        {
            get
            {
                return " ";
            }
        }

        public string Letter
        {
            get
            {
                return ADD_FAVORITE_THEME_LETTER;
            }
        }

        public string Name
        {
            get
            {
                return AppResources.MainPage_AddNewFavoriteTheme_Text;
            }
        }

        public string ParentheticalLetter
        {
            get
            {
                return string.Empty;
            }
        }

        public int ThemeIndex
        {
            get
            {
                return ADD_BUTTON_INDEX;
            }
        }

        public string IconName =>
           "Veldafen.Views.Resources.add_image_icon.svg";

        public ImageSource Image => null;

        public bool HasImage { get => false; } // we do not need to delete the IHaveAnImage image - there isn't one

        /// <summary>
        /// Each read builds a new empty theme, so two reads never return the same instance.
        /// </summary>
        public Models.VeldafenTheme Theme => new Models.VeldafenTheme(); // this vm does not have an underlying theme
    }
}
