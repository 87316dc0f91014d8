// Stand-in for the ad SDK's bridge (VideoAd). No ad network exists here, so a rewarded ad counts
// as watched to the end and its callback runs at once.
using System;

public class VideoAd
{
    public void InitAdNative()
    {
    }

    public void LoadExpressRewardAd(Action callback)
    {
        callback?.Invoke();
    }
}
