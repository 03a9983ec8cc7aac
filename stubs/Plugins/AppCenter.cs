// Stand-in for Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes:
// records what it is given as lines on the standard error stream.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Records the start and the services named.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter: started " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>The analytics service, named in AppCenter.Start.</summary>
    public static class Analytics
    {
        /// <summary>Records an event and its properties.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.Error.WriteLine($"AppCenter: event {name}{details}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>The crash-reporting service, named in AppCenter.Start.</summary>
    public static class Crashes
    {
        /// <summary>Records a handled error and its properties.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.Error.WriteLine($"AppCenter: error {exception.GetType().Name}: {exception.Message}{details}");
        }
    }
}
