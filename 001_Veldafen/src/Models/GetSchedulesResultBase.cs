using System.Collections.ObjectModel;

namespace Veldafen.Models
{
    /// <summary>
    /// Reply of GetScheduleList.
    /// </summary>
    public class GetSchedulesResultBase
    {
        public ObservableCollection<VeldafenSchedule> ScheduleList { get; set; }
    }
}
