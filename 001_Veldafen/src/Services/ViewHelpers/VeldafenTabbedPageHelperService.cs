/*
 * Adds or removes the schedule tab in a tabbed page's child collection according to the global
 * system type.
 */
using System.Collections.Generic;
using System.Linq;
using Veldafen.Models;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Services.ViewHelpers
{
    public static class VeldafenTabbedPageHelperService
    {
        /// <summary>
        /// The schedule tab exists only for VeldafenTwo systems. Every other system type removes it,
        /// so calling this again after the system type changes brings the tabs in line.
        /// </summary>
        public static void SetScheduleTabVisibility(ICollection<Page> childPages, Page schedulesPage)
        {
            if (Globals.VeldafenSystemType == VeldafenSystemType.VeldafenTwo)
            {
                ShowSchedulesTab(childPages, schedulesPage);
            }
            else
            {
                HideSchedulesTab(childPages);
            }
        }

        private static void ShowSchedulesTab(ICollection<Page> childPages, Page schedulesPage)
        {
            // Tabs are found by title, so an existing page titled with the localized schedule text
            // means nothing is added and no duplicate appears.
            var scheduleTab = childPages.FirstOrDefault(p => p.Title == AppResources.Generic_Schedule_Text);
            if (scheduleTab != null)
            {
                return;
            }

            // The title is set here so HideSchedulesTab can later find the page by it.
            schedulesPage.Title = AppResources.Generic_Schedule_Text;
            schedulesPage.IconImageSource = "schedules_tab.png";
            childPages.Add(schedulesPage);
        }

        private static void HideSchedulesTab(ICollection<Page> childPages)
        {
            var scheduleTab = childPages.FirstOrDefault(p => p.Title == AppResources.Generic_Schedule_Text);
            if (scheduleTab != null)
            {
                // Only the first tab with that title is removed.
                childPages.Remove(scheduleTab);
            }
        }
    }
}
