using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Veldafen.Models.Controller;
using Xamarin.Forms.Internals;

namespace Veldafen.Services.Data.ThemeSync
{
    /// <summary>
    /// Theme checksum sync utility to determine the correct theme list from the list of received theme checksums - early 5 theme controllers
    /// </summary>
    public class ThemeChecksumSyncUtility
    {

        /// <summary>
        /// Gets the controller with the most up to date theme list populated in it - early 5 theme controllers
        /// 1: If more than equal to 3 controllers, used consensus for computing most common theme list.
        /// 2: If less than or equal to 2 controllers, use the controller with the greater number of themes populated
        /// </summary>
        /// <returns>The winning controller based on theme list.</returns>
        /// <param name="controllerThemesDict">Controller themes dict.</param>
        internal static VeldafenController GetWinningControllerBasedOnThemeList(Dictionary<VeldafenController, List<ushort>> controllerThemesDict)
        {
            if (controllerThemesDict == null || controllerThemesDict.Count == 0)
            {
                return null;
            }

            // Controllers are ranked by non-zero checksums, so a zero entry counts as an empty
            // theme slot. OrderByDescending is a stable sort, so tied controllers keep the input
            // dictionary's order, and the resulting Dictionary is then relied on to enumerate in
            // insertion order.
            Dictionary<VeldafenController, List<ushort>> orderedControllerDictByMostValidThemes = controllerThemesDict.OrderByDescending(kvp => kvp.Value.Count(i => i != 0)).ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            // At least 3 controllers needed to perform a consensus
            if (orderedControllerDictByMostValidThemes.Count <= 2)
            {
                // With one or two controllers there is no majority to find, so the one holding the
                // most non-zero checksums wins. With two tied, the first in input order wins.
                return orderedControllerDictByMostValidThemes.First().Key;
            }
            else
            {
                // Votes are slot-by-slot checksum matches, not whole-list agreement. For example,
                // with lists A={5,7,0}, B={5,7,0} and C={5,9,0}, A and B each get 3 from each
                // other plus 2 from C, giving 5 each, and C gets 2+2=4.
                Dictionary<VeldafenController, int> controllerVotes = GetControllerVotesForMOstCommonTheme(orderedControllerDictByMostValidThemes);

                // Equal vote totals are broken by the lowest serial number, so the result does not
                // depend on dictionary order.
                return controllerVotes.OrderByDescending(cv => cv.Value).ThenBy(cv => cv.Key.SerialNumber).FirstOrDefault().Key;
            }
        }

        /// <summary>
        /// Gets the controller votes dictionary (containing k : v pairs of VeldafenController : Voted Number) based on matching checksums of other controllers with respect to the current controller
        /// </summary>
        /// <returns>The controller votes for m ost common theme.</returns>
        /// <param name="orderedControllerDictByMostValidThemes">Ordered controller dict by most valid themes. Must be ordered in order of the controller which has the higher number of populated themes</param>
        static Dictionary<VeldafenController, int> GetControllerVotesForMOstCommonTheme(Dictionary<VeldafenController, List<ushort>> orderedControllerDictByMostValidThemes)
        {
            Dictionary<VeldafenController, int> controllerVotes = new Dictionary<VeldafenController, int>();

            // Every controller is seeded with zero so the += below never hits a missing key, and a
            // controller that matches no one can still be picked.
            orderedControllerDictByMostValidThemes.ForEach(kvp => controllerVotes.Add(kvp.Key, 0));

            // Iterate through the all controllers (in order of the controller with the maximum number of themes)
            for (int i = 0; i < orderedControllerDictByMostValidThemes.Count; i++)
            {
                KeyValuePair<VeldafenController, List<ushort>> kvpOfPrincipalController = orderedControllerDictByMostValidThemes.ElementAt(i);

                // Iterate through subsequent controllers
                for (int affectedControllerIndex = i + 1; affectedControllerIndex < orderedControllerDictByMostValidThemes.Count; affectedControllerIndex++)
                {
                    KeyValuePair<VeldafenController, List<ushort>> kvpOfSecondaryController = orderedControllerDictByMostValidThemes.ElementAt(affectedControllerIndex);
                    ushort matchingVotesCount = GetNumberOfMatchingChecksums(kvpOfPrincipalController.Value, kvpOfSecondaryController.Value);

                    // Each pair is compared once (j > i), and both sides receive the same credit,
                    // so the totals are symmetric.
                    controllerVotes[kvpOfPrincipalController.Key] += matchingVotesCount;
                    controllerVotes[kvpOfSecondaryController.Key] += matchingVotesCount;
                }
            }

            return controllerVotes;
        }

        /// <summary>
        /// Gets the number of matching checksums among 2 theme checksum lists - early 5 theme controllers
        /// </summary>
        /// <returns>The number of matching checksums.</returns>
        /// <param name="themeChecksumList1">The first theme checksum list.</param>
        /// <param name="themeChecksumList2">The second theme checksum list.</param>
        static ushort GetNumberOfMatchingChecksums(List<ushort> themeChecksumList1, List<ushort> themeChecksumList2)
        {
            // Lists of different lengths score 0 outright rather than comparing their common
            // prefix. Zero entries that match do count here, even though the ranking above ignores
            // them.
            if (themeChecksumList1 == null || themeChecksumList2 == null || themeChecksumList1.Count < 1 || themeChecksumList1.Count != themeChecksumList2.Count)
            {
                return 0;
            }

            int numberOfChecksums = 0;

            // Both list counts are the same.
            for (int checksumIndex = 0; checksumIndex < themeChecksumList1.Count; ++checksumIndex)
            {
                if (themeChecksumList1[checksumIndex] == themeChecksumList2[checksumIndex])
                {
                    numberOfChecksums += 1;
                }
            }

            // The cast is lossless in practice because the count cannot exceed the list length,
            // and that length must stay below 65536 for the ushort to hold it.
            return (ushort)numberOfChecksums;
        }
    }
}
