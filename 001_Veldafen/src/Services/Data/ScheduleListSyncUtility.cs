/*
 * Picks the schedule list that the most controllers agree on, then works out which controllers
 * need schedules added, changed or removed to match a reference list. GetWinningScheduleList
 * scores each controller by how many other controllers hold an identical list.
 * FindSchedulesToAddEditOrDeletePerController takes a reference list, such as the Value that
 * GetWinningScheduleList returns, along with the controller dictionary. It produces a
 * ScheduleUpdates holding two maps from a schedule to the controllers that must act on it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Veldafen.Models.Controller;
using Veldafen.Models;

namespace Veldafen.Services.Data
{
    public static class ScheduleListSyncUtility
    {
        public static KeyValuePair<VeldafenController, ObservableCollection<VeldafenSchedule>> GetWinningScheduleList(ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenSchedule>> controllerScheduleListDict)
        {
            // Do not return schedule list of the controller that has the highest count. Instead, return the schedule list most
            // other schedule lists are the same as.

            if (controllerScheduleListDict == null || controllerScheduleListDict.Count == 0)
            {
                // A null or empty input yields a pair whose Key and Value are both null, so
                // callers must check it before use.
                return default;
            }

            // Sorting largest list first settles ties later, because ElementAt walks this order
            // and the rankings dictionary is built from it. A null list has a null count and sorts
            // last.
            var orderedControllerScheduleListDict = controllerScheduleListDict.OrderByDescending(kvp => kvp.Value?.Count)
                                                                 .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            // Each controller starts at zero, and its score becomes the number of other
            // controllers whose list is identical to its own.
            var winningScheduleListRankings = orderedControllerScheduleListDict.Keys.ToDictionary(controller => controller, controller => 0);
            
            for(int i = 0; i < orderedControllerScheduleListDict.Count; i++)
            {
                var schedulesList = orderedControllerScheduleListDict.ElementAt(i);
                // Starting j at i + 1 compares each pair once and credits both sides, so three
                // identical lists each score 2 and a unique list stays at 0.
                for (int j = (i + 1); j < orderedControllerScheduleListDict.Count; j++)
                {
                    var nextSchedulesList = orderedControllerScheduleListDict.ElementAt(j);
                    var schedulesListsAreIdentical = VeldafenSchedule.ScheduleListsAreIdentical(schedulesList.Value, nextSchedulesList.Value);
                    // Empty lists never score, so several controllers with no schedules cannot
                    // outvote one that has some.
                    if (schedulesListsAreIdentical && schedulesList.Value.Count > 0)
                    {
                        winningScheduleListRankings[schedulesList.Key]++;
                        winningScheduleListRankings[nextSchedulesList.Key]++;
                    }
                }
            }


            // OrderByDescending is stable, so on a tie the controller earlier in size order wins.
            // Example: A and B are identical with 3 schedules and C has 4. C sorts first but
            // scores 0, while A and B score 1, so whichever of A and B sorts first wins. If no
            // lists match, the largest list wins.
            var winningController = winningScheduleListRankings.OrderByDescending(kvp => kvp.Value).FirstOrDefault().Key;
            var winningScheduleList = orderedControllerScheduleListDict[winningController];

            return new KeyValuePair<VeldafenController, ObservableCollection<VeldafenSchedule>>(winningController, winningScheduleList);
        }

        /// <summary>
        /// Schedules are matched across controllers by ScheduleIndex, not by position, and compared
        /// with IsEqualTo.
        /// </summary>
        public static ScheduleUpdates FindSchedulesToAddEditOrDeletePerController( ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenSchedule>> controllerSchedulesDict, ObservableCollection<VeldafenSchedule> winningScheduleList)
        {
            // Do not assume the matchingSchedule is correct. Iterating over all schedules and if any other schedules in the collection
            // doesn't exact match a schedule in the winningScheduleList, then it should be changed to match the schedule in the winning list.

            ScheduleUpdates scheduleUpdates = new ScheduleUpdates();

            // A null dictionary or reference list returns an empty result rather than throwing.
            if (controllerSchedulesDict == null || winningScheduleList == null)
            {
                return scheduleUpdates;
            }

            foreach (var winningSchedule in winningScheduleList)
            {
                foreach (var kvp in controllerSchedulesDict)
                {
                    var matchingSchedule = kvp.Value.FirstOrDefault(s => s.ScheduleIndex == winningSchedule.ScheduleIndex);

                    // A controller with no schedule at this index, or a differing one, is listed
                    // under the winning schedule so that it receives that schedule.
                    if (matchingSchedule == null || !matchingSchedule.IsEqualTo(winningSchedule))
                    {
                        if (scheduleUpdates.SchedulesToAddOrEdit.ContainsKey(winningSchedule))
                        {
                            scheduleUpdates.SchedulesToAddOrEdit[winningSchedule].Add(kvp.Key);
                        }
                        else
                        {
                            var scheduleControllerList = new List<VeldafenController>() { kvp.Key };
                            scheduleUpdates.SchedulesToAddOrEdit.Add(winningSchedule, scheduleControllerList); 
                        }
                    }

                    // Any schedule whose index is absent from the reference list is marked for
                    // deletion. This pass repeats once per winning schedule, so the IpAddress
                    // check below keeps a controller from being listed twice. An empty reference
                    // list marks nothing.
                    foreach (var fakeSchedule in kvp.Value.Where(p => !winningScheduleList.Any(wp => wp.ScheduleIndex == p.ScheduleIndex)).ToList())
                    {
                        if (scheduleUpdates.SchedulesToDelete.ContainsKey(fakeSchedule))
                        {
                            if (!scheduleUpdates.SchedulesToDelete[fakeSchedule].Any(c => c.IpAddress == kvp.Key.IpAddress))
                            {
                                scheduleUpdates.SchedulesToDelete[fakeSchedule].Add(kvp.Key);
                            }
                        }
                        else
                        {
                            var scheduleControllerList = new List<VeldafenController>() { kvp.Key };
                            scheduleUpdates.SchedulesToDelete.Add(fakeSchedule, scheduleControllerList);
                        }
                    }
                }
            }
            return scheduleUpdates;
        }

    }
}
