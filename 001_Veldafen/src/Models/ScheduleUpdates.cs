/*
 * Collects pending schedule changes in two maps, each from a schedule to its controllers: one for
 * adds or edits and one for deletions.
 */
using System.Collections.Generic;
using Veldafen.Models.Controller;
using Veldafen.Services;

namespace Veldafen.Models
{
    public class ScheduleUpdates
    {
        public Dictionary<VeldafenSchedule, IList<VeldafenController>> SchedulesToAddOrEdit { get; set; }

        public Dictionary<VeldafenSchedule, IList<VeldafenController>> SchedulesToDelete { get; set; }

        /// <summary>
        /// Both maps start empty rather than null, so callers can add entries at once.
        /// </summary>
        public ScheduleUpdates()
        {
            SchedulesToAddOrEdit = new Dictionary<VeldafenSchedule, IList<VeldafenController>>();
            SchedulesToDelete = new Dictionary<VeldafenSchedule, IList<VeldafenController>>();
        }
    }
}
