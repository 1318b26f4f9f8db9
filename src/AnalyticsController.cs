/*
 * Static entry points for logging analytics events, taking a category with a named string or float
 * parameter, or a message with an optional parameter list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsController
{
	public static void LogEvent(string categoryName, string parameterName, string parameterValue) {
	}

	public static void LogEvent(string categoryName, string parameterName, float parameterValue) {
	}

	public static void LogEventToAppMetrica(string message, List<string> parameters = null) {
	}

	private void ExampleEvents()
	{
	}
}
