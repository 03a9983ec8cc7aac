namespace Veldafen.Services.Constants
{
    /// <summary>
    /// Cloud constants; imported with using static, nothing of it is used yet.
    /// </summary>
    public static class VeldafenCloudConstants
    {
    }
}
