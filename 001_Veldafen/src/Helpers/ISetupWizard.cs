/*
 * Contract for the post-setup prompts; in SetupWizard each IfAppropriate method yields true only
 * when the wizard is active and the user agrees.
 */
using System.Threading.Tasks;

namespace Veldafen.Helpers
{
    public interface ISetupWizard
    {
        void Activate();
        void Deactivate();
        Task<bool> AddGroupsIfAppropriate();
        Task<bool> AddThemesIfAppropriate();
        Task<bool> CreateScheduleIfAppropriate();
        Task<bool> NavigateBackToDashboardIfAppropriate();
    }
}
