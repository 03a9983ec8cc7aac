using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data;

namespace Veldafen.Services.CommandHandlers
{
    /// <summary>
    /// Adds and renames groups on every found controller, then brings the session's cached group
    /// list in step.
    /// </summary>
    public class GroupCommandHandler : IGroupCommandHandler
    {
        private readonly ICommandHandlerUtilities _commandHandlerUtilities;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly ISessionData _sessionData;

        public GroupCommandHandler(ICommandHandlerUtilities commandHandlerUtilities,
                                   IControllerCommunicationService controllerCommunicationService,
                                   ISessionData sessionData)
        {
            _commandHandlerUtilities = commandHandlerUtilities;
            _controllerCommunicationService = controllerCommunicationService;
            _sessionData = sessionData;
        }

        /// <summary>
        /// The cached list holds every group number, unused ones as unnamed placeholders, so the
        /// new group fills its placeholder. A list not loaded yet is left empty, so the next load
        /// still reads the whole list from the controllers.
        /// </summary>
        public async Task AddGroup(VeldafenGroup group)
        {
            await _commandHandlerUtilities.WrapCommand(controller =>
                _controllerCommunicationService.AddGroup(controller, group));

            if (_sessionData.ControllerGroups == null || _sessionData.ControllerGroups.Count == 0)
            {
                return;
            }

            var cachedGroup = _sessionData.ControllerGroups.FirstOrDefault(g => g.GroupNumber == group.GroupNumber);
            if (cachedGroup != null)
            {
                cachedGroup.ColorId = group.ColorId;
                cachedGroup.GroupColor = group.GroupColor;
                cachedGroup.Name = group.Name;
            }
            else
            {
                _sessionData.ControllerGroups.Add(group);
            }

            await _sessionData.ResaveGroupsToSecureStorage();
        }

        /// <summary>
        /// Controllers know the group by its original name; the cached group and the themes that
        /// hold it take the new name.
        /// </summary>
        public async Task RenameGroup(GroupEditEventArgs groupEditEventArgs)
        {
            await _commandHandlerUtilities.WrapCommand(controller =>
                _controllerCommunicationService.RenameGroup(controller, groupEditEventArgs));

            var editedGroup = groupEditEventArgs.EditedGroup;
            var cachedGroup = _sessionData.ControllerGroups?.FirstOrDefault(g => g.GroupNumber == editedGroup.GroupNumber);
            if (cachedGroup == null)
            {
                return;
            }

            cachedGroup.Name = editedGroup.Name;
            await _sessionData.ResaveGroupsToSecureStorage();
            await _sessionData.UpdateGroupNameInRelatedThemes(cachedGroup);
        }
    }
}
