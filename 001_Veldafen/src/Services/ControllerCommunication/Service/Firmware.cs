using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Models.Controller.Firmware;
using Veldafen.Services.Data.AuthenticationData;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldafen.Services.ControllerCommunication.Service
{
	/// <summary>
	/// Service for firmware and chassis status on Veldafen controllers; every request goes through the
	/// shared controller command post of the base class.
	/// </summary>
	public class Firmware : ControllerCommunicationBase, IFirmware
	{
		readonly IAuthenticationData _authenticationData;

		public Firmware(IVeldafenHttpUtilities veldafenHttpClient, IEventAggregator eventAggregator, IAuthenticationData authenticationData)
			: base(veldafenHttpClient, eventAggregator)
		{
			_authenticationData = authenticationData;
		}

		/// <summary>
		/// Queries all controllers in parallel. Controllers that throw go into
		/// unreachableControllers; controllers that return no firmware are simply left out of the
		/// result.
		/// </summary>
		public async Task<ConcurrentDictionary<VeldafenController, VeldafenFirmware>> GetDefinedFirmwareFromTheseControllers(ConcurrentBag<VeldafenController> controllers, List<VeldafenController> unreachableControllers)
		{
			var controllerFirmwareDict = new ConcurrentDictionary<VeldafenController, VeldafenFirmware>();

			// The lambdas run concurrently and all add to unreachableControllers, so each add to the
			// caller's list takes its lock.
			await Task.WhenAll(controllers.Select(async controller =>
			{
				await GetDefinedFirmwareFromController(unreachableControllers, controller, controllerFirmwareDict);
			}));

			return controllerFirmwareDict;
		}

		async Task GetDefinedFirmwareFromController(ICollection<VeldafenController> unreachableControllers, VeldafenController controller, ConcurrentDictionary<VeldafenController, VeldafenFirmware> controllerFirmwareDict)
		{
			try
			{
				var wasResponding = controller.IsResponding;
				var firmware = await GetFirmwareVersionsForControllerAsync(controller);
				if (wasResponding && !controller.IsResponding)
				{
					// The firmware read failed inside GetVersionsAsync, which flags the controller
					// not responding instead of throwing.
					lock (unreachableControllers) unreachableControllers.Add(controller);
				}
				if (firmware != null)
				{
					// TryAdd keeps the first entry, so a controller that appears twice in the bag
					// is only recorded once.
					controllerFirmwareDict.TryAdd(controller, firmware);
				}
			}
			catch (Exception)
			{
				// The controller is marked not responding so that later calls skip it through
				// IsARespondingVeldafenTwoController.
				controller.IsResponding = false;
				lock (unreachableControllers) unreachableControllers.Add(controller);
			}
		}

		public async Task<VeldafenFirmware> GetFirmwareVersionsForControllerAsync(VeldafenController controller)
		{
			VeldafenFirmware firmwareToReturn = null;

			try
			{
				// Returns null without any request for classic Veldafen or Lxzdc controllers and for
				// controllers already marked not responding.
				if (IsARespondingVeldafenTwoController(controller))
				{
					firmwareToReturn = await GetVersionsAsync(controller);
				}
			}
			catch (Exception)
			{
				throw;
			}
			return firmwareToReturn;
		}

		public async Task<VeldafenChassisStatus> GetChassisStatusForControllerAsync(VeldafenController controller)
		{
			VeldafenChassisStatus statusToReturn = null;

			try
			{
				if (IsARespondingVeldafenTwoController(controller))
				{
					statusToReturn = await GetChassisStatusAsync(controller);
				}
			}
			catch (Exception)
			{
				throw;
			}
			return statusToReturn;
		}

		static bool IsARespondingVeldafenTwoController(VeldafenController controller)
		{
			// Only Lxtwo controllers (neither classic Veldafen nor Lxzdc), still responding, accept
			// these commands.
			return controller.VeldafenControllerType != ControllerType.Veldafen && controller.VeldafenControllerType != ControllerType.Lxzdc && controller.IsResponding;
		}

		public async Task<VeldafenFirmware> GetVersionsAsync(VeldafenController controller)
		{
			ValidateController(controller);

			VeldafenJsonResultBase veldafenResults = null;
			try
			{
				veldafenResults = await PostCommandToControllerAsync(controller, "GetFwVersions", "");
				if (veldafenResults.CallWasSuccessful)
				{
					// Data is only filled in on success; a failed call leaves ReturnedVeldafenData
					// empty, so the cast further down yields null.
					veldafenResults.ReturnedVeldafenData = JsonConvert.DeserializeObject<VeldafenFirmware>(veldafenResults.JsonReturned);
				}
			}
			catch (Exception e)
			{
				// Failures are logged and swallowed here. The controller is flagged not responding
				// and the caller receives null rather than an exception.
				Utilities.PublishExceptionToAnalytics(e);
				controller.IsResponding = false;
			}

			var firmware = veldafenResults?.ReturnedVeldafenData as VeldafenFirmware;

			// The controller's stored firmware is only replaced when a result came back, so a
			// failed read keeps the old facade.
			StoreFirmwareInController(controller, firmware);

			return firmware;
		}

		public async Task<VeldafenChassisStatus> GetChassisStatusAsync(VeldafenController controller)
		{
			ValidateController(controller);
			VeldafenJsonResultBase veldafenChassisResults = null;

			try
			{
				veldafenChassisResults = await PostCommandToControllerAsync(controller, "GetChassisStatus", "");
			}
			catch (Exception e)
			{
				Utilities.PublishExceptionToAnalytics(e);
				controller.IsResponding = false;
			}

			// Ensures a result object exists after a failed post, so the default status is
			// returned rather than null.
			if (veldafenChassisResults == null)
			{
				veldafenChassisResults = new VeldafenJsonResultBase();
			}

			// On failure, default chassis values are returned, so callers always get a status
			// object.
			veldafenChassisResults.ReturnedVeldafenData = veldafenChassisResults.CallWasSuccessful
				? JsonConvert.DeserializeObject<VeldafenChassisStatus>(veldafenChassisResults.JsonReturned) 
				: VeldafenChassisStatus.GetDefaultValues();

			return (VeldafenChassisStatus)veldafenChassisResults.ReturnedVeldafenData;
		}

		static void StoreFirmwareInController(VeldafenController controller, VeldafenFirmware veldafenFirmware) 
		{
			if (veldafenFirmware != null && controller != null)
			{
				controller.Firmware = new FirmwareFacade(veldafenFirmware);
			}
		}

		public async Task<bool> StartUpdateAsync(VeldafenController controller, UpdateFirmwareBase updatedFirmware)
		{
			ValidateController(controller);

			// Starts as a default result so that CallWasSuccessful can be read even when the post
			// throws.
			VeldafenJsonResultBase veldafenResults = new VeldafenJsonResultBase();
			try
			{
				// This mutates the caller's object before it is serialized; in cloud mode each
				// file URL is replaced by its file name.
				RemoveUrlInCloudModeForSecurity(updatedFirmware);
				var jsonSettings = JsonConvert.SerializeObject(updatedFirmware);
				veldafenResults = await PostCommandToControllerAsync(controller, "StartFwUpdate", jsonSettings);
			}
			catch (Exception e)
			{
				Utilities.PublishExceptionToAnalytics(e);
			}

			return veldafenResults.CallWasSuccessful;
		}

		void RemoveUrlInCloudModeForSecurity(UpdateFirmwareBase updatedFirmware)
		{
			if (_authenticationData.IsVeldafenAppInCloudMode())
			{
				updatedFirmware.Files.ForEach(file =>
				{
					file.URL = file.FileName;
				});
			}
		}
	}
}
