using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data;

namespace Veldafen.Services.CommandHandlers
{
    /// <summary>
    /// Saves an edited theme on every found controller, then updates the session's cached copy.
    /// </summary>
    public class ThemeCommandHandler : IThemeCommandHandler
    {
        private readonly ICommandHandlerUtilities _commandHandlerUtilities;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly ISessionData _sessionData;

        public ThemeCommandHandler(ICommandHandlerUtilities commandHandlerUtilities,
                                   IControllerCommunicationService controllerCommunicationService,
                                   ISessionData sessionData)
        {
            _commandHandlerUtilities = commandHandlerUtilities;
            _controllerCommunicationService = controllerCommunicationService;
            _sessionData = sessionData;
        }

        /// <summary>
        /// The theme keeps its index (its letter cannot change while editing). The name is sent
        /// only when it differs from the original; the groups and their intensities always are.
        /// </summary>
        public async Task EditTheme(ThemeEditEventArgs eventArgs)
        {
            var editedTheme = eventArgs.EditedTheme;

            await _commandHandlerUtilities.WrapCommand(async controller =>
            {
                if (!string.Equals(eventArgs.OriginalThemeName, editedTheme.Name))
                {
                    await _controllerCommunicationService.EditThemeAsync(controller, editedTheme);
                }

                await _controllerCommunicationService.SetThemeGroups(controller, editedTheme);
            });

            var cachedTheme = _sessionData.ControllerThemes?.FirstOrDefault(t => t.ThemeIndex == editedTheme.ThemeIndex);
            if (cachedTheme == null)
            {
                return;
            }

            // The page may be editing the cached theme itself, whose groups it is still showing.
            if (!ReferenceEquals(cachedTheme, editedTheme))
            {
                cachedTheme.UpdateFromTheme(editedTheme);
            }

            await _sessionData.ResaveThemesToSecureStorage();
        }
    }
}
