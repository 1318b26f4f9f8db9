/*
 * Analytics service whose initialization and event logging do nothing.
 */
using System.Collections.Generic;
using Zenject;

namespace Analytics
{
    public class DummyAnalyticsService : IAnalyticsService, IInitializable
    {
        public void Initialize() {}
        public void LogEvent(string message, List<string> parameters = default(List<string>)) { }
    }
}
