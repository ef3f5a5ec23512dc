// Stands in for Google Play Games: sign-in is not available, so achievements stay as recorded locally (locked).
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi { internal static class NamespaceMarker { } }

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() => Instance;

        public bool IsAuthenticated() => false;

        // Without a signed-in player no server metadata exists: an id reads as a locked, non-incremental achievement.
        public Achievement GetAchievement(string achievementId)
        {
            if (achievementId == null) return null;
            if (!achievements.TryGetValue(achievementId, out var a))
                achievements[achievementId] = a = new Achievement(achievementId);
            return a;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            callback?.Invoke(IsAuthenticated());
        }
    }
}

// Global, as AchievementCard names it with no Google Play Games import (GPGS keeps it in BasicApi).
public class Achievement
{
    public Achievement(string id) { Id = id; }
    public string Id { get; }
    public bool IsIncremental { get; }
    public bool IsUnlocked { get; }
    public override string ToString() => "[Achievement] id=" + Id + ", unlocked=" + IsUnlocked;
}
