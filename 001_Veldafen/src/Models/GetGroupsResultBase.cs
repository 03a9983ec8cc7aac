using System.Collections.ObjectModel;

namespace Veldafen.Models
{
    /// <summary>
    /// Reply of GroupListGet and ThemeGet.
    /// </summary>
    public class GetGroupsResultBase
    {
        public ObservableCollection<VeldafenGroup> GroupList { get; set; }
    }
}
