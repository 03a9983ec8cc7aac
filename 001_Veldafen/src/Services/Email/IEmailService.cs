/*
 * Declares a parameterless async send whose boolean result reports the outcome.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.Email
{
    public interface IEmailService
    {
        Task<bool> SendEmailAsync();
    }
}
