// Stands in for Stan's Assets' push (GoogleCloudMessageService), Ultimate Mobile game services (UM_*) and IOS Native
// GameCenterManager, all absent: push does nothing; the player never connects, so submissions and UIs do nothing.
using System;
using SA.Common.Pattern;

public class GoogleCloudMessageService : Singleton<GoogleCloudMessageService>
{
    public void Init()
    {
    }
}

public class UM_Leaderboard
{
}

public class UM_LeaderboardResult
{
    public bool IsSucceeded { get { return false; } }
}

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;
    public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

    public bool IsConnected { get { return false; } }

    /// <summary>Sign-in fails at once: raises OnPlayerDisconnected.</summary>
    public void Connect()
    {
        if (OnPlayerDisconnected != null) OnPlayerDisconnected();
    }

    public UM_Leaderboard GetLeaderboard(string id)
    {
        return null;
    }

    public void SubmitScore(UM_Leaderboard leaderboard, long score)
    {
    }

    public void ShowLeaderBoardsUI()
    {
    }

    public void ShowLeaderBoardUI(string id)
    {
    }

    public void ShowAchievementsUI()
    {
    }

    public void UnlockAchievement(string id)
    {
    }
}

public class GameCenterManager
{
    public static event Action OnGameCenterViewDismissed;
}
