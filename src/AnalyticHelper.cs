/*
 * Copies string-valued event data into the object-valued dictionary that Unity Analytics
 * CustomEvent takes, and sends it under the given event name.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AnalyticHelper 
{
	public static void SendEvent(string EventName, Dictionary<string, string> EventData)
	{
		Dictionary<string, object> EventDataDictionary = new Dictionary<string, object>();
		foreach(var eventItem in EventData)
		{
			EventDataDictionary.Add(eventItem.Key, eventItem.Value);
		}
		
		UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventDataDictionary);
	}
}
