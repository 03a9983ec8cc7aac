/*
 * Carries the title and message text for an informational alert.
 */
namespace Veldafen.Models
{
    public struct InfoAlertArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
