/*
 * Forwards custom events, with or without a parameter dictionary, directly to Unity Analytics and
 * ignores the result that call returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace ValsaNor
{
	public class DGAnalytics
	{
        public static void CustomEvent(string customEventName)
        {
            Analytics.CustomEvent(customEventName);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Analytics.CustomEvent(customEventName , eventData);
        }
    }
}
