using System.Collections.Generic;

namespace Analytics
{
    /// <summary>
    /// Sends analytics events. Implemented by AppMetricaService and DummyAnalyticsService.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Sends the event named by message, with optional parameters.
        /// </summary>
        void LogEvent(string message, List<string> parameters = default(List<string>));
    }
}
