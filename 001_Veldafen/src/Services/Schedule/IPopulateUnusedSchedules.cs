/*
 * Declares one async step that takes the winning schedules and the controllers and returns an
 * observable collection of schedules.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.Schedule
{
    public interface IPopulateUnusedSchedules
    {
        Task<ObservableCollection<VeldafenSchedule>> Execute(List<VeldafenSchedule> winningScheduleList, List<VeldafenController> veldafenControllerList);
    }
}
