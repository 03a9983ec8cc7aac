/*
 * Removes every cookie held by the app's WebView cookie manager.
 */
using Android.Webkit;
using Veldafen.Services.Browser;

namespace Veldafen.Droid.Services.Browser
{
	public class ClearCookies : IClearCookies
	{
		public void Execute()
		{
			var cookieManager = CookieManager.Instance;
			cookieManager.RemoveAllCookie();
		}
	}
}
