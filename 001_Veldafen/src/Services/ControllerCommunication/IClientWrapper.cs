/*
 * Puts an HTTP POST behind an interface; the controller argument is optional and defaults to null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication;

public interface IClientWrapper
{
	Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent httpContent, VeldafenController veldafenController = null);
}
