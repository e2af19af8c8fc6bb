// Stands in for the ad SDKs ZYAdAggregate and PrileTor: an ad stand-in that shows nothing, always reports a video
// as available, and on ShowVideo calls the completion callback at once (onFail is never called).
using System;

public class ZYAdAggregate
{
    public static readonly ZYAdAggregate instance = new ZYAdAggregate();

    public bool IsVideoAvaliable(string strName) => true;

    public void ShowVideo(Action onReward, Action onFail = null, string strName = "") => onReward?.Invoke();
}

public class PrileTor
{
    public static readonly PrileTor instance = new PrileTor();

    public bool IsVideoAvaliable(string strName) => true;

    public void ShowVideo(Action onReward, Action onFail = null, string strName = "") => onReward?.Invoke();
}
