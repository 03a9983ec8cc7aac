using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.Schedule
{
    /// <summary>
    /// Completes the winning schedule list to every program slot. A slot the list does not use
    /// gets an empty program: no events, no dates and every day off, as a cleared program is.
    /// </summary>
    public class PopulateUnusedSchedules : IPopulateUnusedSchedules
    {
        /// <summary>
        /// Program slots a controller holds, indexes 0 to 9 (programs A to J).
        /// </summary>
        internal const int NumberOfPrograms = 10;

        public Task<ObservableCollection<VeldafenSchedule>> Execute(List<VeldafenSchedule> winningScheduleList, List<VeldafenController> veldafenControllerList)
        {
            var usedSchedules = winningScheduleList ?? new List<VeldafenSchedule>();
            var completeScheduleList = new List<VeldafenSchedule>(usedSchedules);

            for (var scheduleIndex = 0; scheduleIndex < NumberOfPrograms; scheduleIndex++)
            {
                if (usedSchedules.All(s => s.ScheduleIndex != scheduleIndex))
                {
                    completeScheduleList.Add(new VeldafenSchedule
                    {
                        ScheduleIndex = scheduleIndex,
                        DaysOnOrOff = new List<int> { 0, 0, 0, 0, 0, 0, 0 }
                    });
                }
            }

            return Task.FromResult(new ObservableCollection<VeldafenSchedule>(completeScheduleList.OrderBy(s => s.ScheduleIndex)));
        }
    }
}
