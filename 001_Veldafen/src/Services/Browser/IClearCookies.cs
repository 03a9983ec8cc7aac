/*
 * Single-action command that clears stored browser cookies.
 */
namespace Veldafen.Services.Browser
{
    public interface IClearCookies
    {
        void Execute();
    }
}
