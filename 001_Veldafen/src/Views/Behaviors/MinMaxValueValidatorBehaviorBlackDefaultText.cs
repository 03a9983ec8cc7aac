using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// MinMaxValueValidatorBehavior for entries on a light background: valid text is black.
    /// </summary>
    public class MinMaxValueValidatorBehaviorBlackDefaultText : MinMaxValueValidatorBehavior
    {
        public MinMaxValueValidatorBehaviorBlackDefaultText()
        {
            ValidTextColor = Color.Black;
        }
    }
}
