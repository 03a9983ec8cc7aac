/*
 * Lists, as strings, the group numbers from 1 to 250 that belong to an existing group whose name
 * is null, empty or whitespace.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Models;

namespace Veldafen.Utils
{
    public static class GroupUtilities
    {
        public static ObservableCollection<string> GetUnusedGroupNumbers(ObservableCollection<VeldafenGroup> groups)
        {
            var unusedGroupNumberList = new ObservableCollection<string>();
            for (var groupNumberInt = 1; groupNumberInt <= 250; ++groupNumberInt)
            {
                // A number with no group at all is not added; for example, groups 3 named "" and 4
                // named "Kitchen" give ["3"].
                var groupsWithoutNames = groups.FirstOrDefault(g => g.GroupNumberInt == groupNumberInt && string.IsNullOrWhiteSpace(g.Name));
                if (groupsWithoutNames != null)
                    unusedGroupNumberList.Add(groupNumberInt.ToString());
            }
            return unusedGroupNumberList;
        }
    }
}
