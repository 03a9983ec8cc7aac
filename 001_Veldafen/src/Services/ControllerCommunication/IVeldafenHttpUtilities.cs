/*
 * Posts a named command with its content to a controller, taking the attempt number from the
 * caller. It also offers a raw POST whose result is wrapped in VeldafenHttpResponseMessage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication;

public interface IVeldafenHttpUtilities
{
	Task<VeldafenJsonResultBase> PostCommandToControllerAsync(VeldafenController controller,
		string apiCommand, string content, int attemptNumber);

	Task<VeldafenHttpResponseMessage> PostAsync(Uri uri, HttpContent content);
}
