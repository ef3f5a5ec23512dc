// Stands in for the Flurry analytics agent: sends and records nothing.
using System.Collections.Generic;

public class FlurryAgent
{
    public static FlurryAgent Instance { get; } = new FlurryAgent();

    public void setUserID(string userId) { }
    public void setContinueSessionMillis(long millis) { }
    public void onStartSession(string apiKey) { }
    public void onEndSession() { }
    public void logEvent(string eventName) { }
    public void logEvent(string eventName, Dictionary<string, string> parameters) { }
}
