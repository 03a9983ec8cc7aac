namespace Veldafen.Services.Analytics
{
    /// <summary>
    /// Takes the analytics events the app publishes and records them. It works through event
    /// subscriptions only, so it is resolved once at start.
    /// </summary>
    public interface IAnalyticsService
    {
    }
}
