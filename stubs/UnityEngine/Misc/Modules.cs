// Stands in for two small Unity modules: UnityEngine.Analytics (custom events) and UnityEngine.Rendering's SortingGroup.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class AnalyticsEvent
    {
        // There is no analytics service here: the event goes to the log.
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("Analytics " + customEventName + (eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}"));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Rendering
{
    // Sorts its renderers together; sortingOrder is kept as a field so clones copy it.
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}
