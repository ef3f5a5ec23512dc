// Stands in for Google Play Games: sign-in is not available, so every achievement reads as locked.
using System;

namespace GooglePlayGames.BasicApi { internal static class NamespaceMarker { } }

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() => Instance;

        // Without a signed-in player no server metadata exists: an id reads as a locked, non-incremental achievement.
        public Achievement GetAchievement(string achievementId) => new Achievement(achievementId);

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback) => callback(false);
    }
}

// Global, as AchievementCard names it with no Google Play Games import (GPGS keeps it in BasicApi).
public class Achievement
{
    public Achievement(string id) { Id = id; }
    public string Id { get; }
    public bool IsIncremental => false;
    public bool IsUnlocked => false;
}
