using UnityEngine;

public static class EventDefines
{
    /// <summary>
    /// 当游戏准备时
    /// </summary>
    public static string Event_GameReady = "Event_GameReady";
    /// <summary>
    /// 当游戏开始时
    /// </summary>
    public static string Event_GameStart = "Event_GameStart";
    /// <summary>
    /// 玩家进入陆地
    /// </summary>
    public static string Event_PlayerEnterGround = "Event_PlayerEnterGround";
    /// <summary>
    /// 玩家死亡
    /// </summary>
    public static string Event_PlayerDeath = "Event_PlayerDeath";
}
