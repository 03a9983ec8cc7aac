/*
 * Prompts the user to check the network when no controllers are found.
 */
using System.Threading.Tasks; 

namespace Veldafen.Services  
{
    public interface IControllerUtilities
    {
        Task AlertUserToCheckNetworkWhenNoControllersAreFound();  
    }
}
