// Stands in for the Flurry analytics agent: keeps the session settings, sends and records no events.
using System.Collections.Generic;

public class FlurryAgent
{
    private static FlurryAgent instance;
    public static FlurryAgent Instance => instance ??= new FlurryAgent();

    public string UserId { get; private set; }
    public long ContinueSessionMillis { get; private set; } = 10000;
    public bool SessionActive { get; private set; }

    public void setUserID(string userId) => UserId = userId;
    public void setContinueSessionMillis(long millis) => ContinueSessionMillis = millis;
    public void onStartSession(string apiKey) => SessionActive = true;
    public void onEndSession() => SessionActive = false;
    public void logEvent(string eventName) { }
    public void logEvent(string eventName, Dictionary<string, string> parameters) { }
}
