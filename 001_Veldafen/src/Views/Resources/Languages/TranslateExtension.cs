using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views.Resources.Languages
{
    /// <summary>
    /// XAML markup {resources:Translate Key}: the AppResources string for Key in the current UI
    /// culture, or Key itself when there is no such string.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            return AppResources.ResourceManager.GetString(Text, CultureInfo.CurrentUICulture) ?? Text;
        }
    }
}
