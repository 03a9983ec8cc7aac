using System.Collections.ObjectModel;

namespace Veldafen.Models
{
    /// <summary>
    /// Reply of ColorListGet.
    /// </summary>
    public class GetColorsResultBase
    {
        public ObservableCollection<VeldafenColor> ColorList { get; set; }
    }
}
