/*
 * Reads firmware versions and chassis status from controllers and starts firmware updates. The
 * batch method returns a ConcurrentDictionary keyed by controller object, so lookups depend on
 * VeldafenController equality. It also takes a caller's List for unreachable controllers.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication.Service;

public interface IFirmware
{
	Task<ConcurrentDictionary<VeldafenController, VeldafenFirmware>> GetDefinedFirmwareFromTheseControllers(
		ConcurrentBag<VeldafenController> controllers, List<VeldafenController> unreachableControllers);

	Task<VeldafenFirmware> GetFirmwareVersionsForControllerAsync(VeldafenController controller);
	Task<VeldafenChassisStatus> GetChassisStatusForControllerAsync(VeldafenController controller);
	Task<VeldafenFirmware> GetVersionsAsync(VeldafenController controller);
    Task<VeldafenChassisStatus> GetChassisStatusAsync(VeldafenController controller);
    Task<bool> StartUpdateAsync(VeldafenController controller, UpdateFirmwareBase updatedFirmware);
}
