// Stand-in for UnityEngine.Analytics: a custom event is written to the log and reported sent.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log($"Analytics {customEventName} {JsonConvert.SerializeObject(eventData)}");
            return AnalyticsResult.Ok;
        }
    }
}
