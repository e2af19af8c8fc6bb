using System;

/// <summary>
/// 게임 시간. 서버 시간을 받지 않으므로 기기 시간.
/// </summary>
public static class GameTime
{
    public static DateTime Now { get { return DateTime.Now; } }
}
