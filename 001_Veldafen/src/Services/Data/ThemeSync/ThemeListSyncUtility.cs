using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Veldafen.Models;
using Veldafen.Models.Controller;
using System.Collections.ObjectModel;

namespace Veldafen.Services.Data.ThemeSync
{
    /// <summary>
    /// Theme list sync utility to determine the correct theme list from a list of received theme lists
    /// </summary>
    public static class ThemeListSyncUtility
    {
        /// <summary>
        /// Determines the controller with the most theme list populated in it.
        /// 1: If more than equal to 3 controllers, used consensus for computing most common theme list.
        /// 2: If less than or equal to 2 controllers, use the controller with the greater number of themes populated
        /// </summary>
        /// <returns>The winning theme list.</returns>
        /// <param name="controllerThemesDict">Controller themes dict.</param>
        internal static ObservableCollection<VeldafenTheme> GetWinningThemeList(Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>> controllerThemesDict)
        {
            if (controllerThemesDict == null || controllerThemesDict.Count == 0)
            {
                return new ObservableCollection<VeldafenTheme>();
            }

            // The ranking counts all themes, because there is no zero-slot notion at this level.
            // Ties keep the input order.
            Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>> orderedControllerDictByMostValidThemes = controllerThemesDict.OrderByDescending(kvp => kvp.Value.Count()).ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            if (orderedControllerDictByMostValidThemes.Count <= 2)
            {
                // The list returned is the same collection instance from the input, so changes to
                // it are seen by the caller's dictionary.
                return orderedControllerDictByMostValidThemes.First().Value;
            }
            else
            {
                Dictionary<VeldafenController, int> controllerVotesDict = new Dictionary<VeldafenController, int>();

                foreach (VeldafenController key in orderedControllerDictByMostValidThemes.Keys)
                {
                    controllerVotesDict.Add(key, 0);
                }

                // Iterate through the all controllers (in order of the controller with the maximum number of themes)
                for (int i = 0; i < orderedControllerDictByMostValidThemes.Count; i++)
                {
                    KeyValuePair<VeldafenController, ObservableCollection<VeldafenTheme>> kvpOfPrincipalController = orderedControllerDictByMostValidThemes.ElementAt(i);

                    // Iterate through subsequent controllers
                    for (int affectedControllerIndex = i + 1; affectedControllerIndex < orderedControllerDictByMostValidThemes.Count; affectedControllerIndex++)
                    {
                        KeyValuePair<VeldafenController, ObservableCollection<VeldafenTheme>> kvpOfSecondaryController = orderedControllerDictByMostValidThemes.ElementAt(affectedControllerIndex);

                        bool arePrincipalAndSecondaryThemeListsSame = AreControllerThemesListSame(kvpOfPrincipalController.Value, kvpOfSecondaryController.Value);

                        // Two empty lists compare as equal, so an empty list is required to earn
                        // no vote. Without this check, controllers that agree on having nothing
                        // could outvote a populated list.
                        if (arePrincipalAndSecondaryThemeListsSame && kvpOfPrincipalController.Value.Count > 0)
                        {
                            controllerVotesDict[kvpOfPrincipalController.Key]++;
                            controllerVotesDict[kvpOfSecondaryController.Key]++;
                        }
                    }
                }

                // If all votes are zero, the first controller in rank order wins, because
                // OrderByDescending is stable. In that case the result matches the
                // fewer-than-three rule.
                VeldafenController topVotedController = controllerVotesDict.OrderByDescending(cv => cv.Value).FirstOrDefault().Key;

                return orderedControllerDictByMostValidThemes[topVotedController];
            }
        }

        internal static bool AreControllerThemesListSame(ObservableCollection<VeldafenTheme> themeList1, ObservableCollection<VeldafenTheme> themeList2)
        {
            if (themeList1 == null || themeList2 == null || themeList1.Count != themeList2.Count)
            {
                return false;
            }

            for (int themeIndex = 0; themeIndex < themeList1.Count; themeIndex++)
            {
                VeldafenTheme controller1Theme = themeList1[themeIndex], controller2Theme = themeList2[themeIndex];

                // Lists only match if every position holds the same name and index. The same
                // themes in a different order do not count as a match.
                if (!string.Equals(controller1Theme.Name, controller2Theme.Name) || controller1Theme.ThemeIndex != controller2Theme.ThemeIndex)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
