/*
 * Stripes list rows by giving odd-indexed ViewCell views a fixed hex background, while even rows
 * stay transparent.
 */
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    public class AlternatingListView : ListView
    {
        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);

            // Cells that are not ViewCells keep their default background.
            if(!(content is ViewCell viewCell))
                return; 

            viewCell.View.BackgroundColor = index % 2 == 0
                ? Color.Transparent
                : Color.FromHex("#004f73");
        }
    }
}
