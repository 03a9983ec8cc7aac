/*
 * Declares an async sign-on call that exchanges a username and password for a user object.
 */
using System.Threading.Tasks;

using Veldafen.Models;

namespace Veldafen.Services.HunterSso
{
    public interface IHunterSsoService
    {
        Task<HunterSsoUser> LoginToSsoAsync(string username, string password);
    }
}
