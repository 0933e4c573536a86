// Stands in for the game's bridge to the rewarded-ads network (MyAdsManager, over a native ads plugin): no ad network
// is there, so no ad is ever available, none is shown, and no ad result is ever reported.
using System;

public class MyAdsManager
{
    public static MyAdsManager Instance { get; } = new MyAdsManager();

    /// <summary>Always false: no ad is ever loaded.</summary>
    public bool IsAdsAvailable()
    {
        return false;
    }

    /// <summary>Takes the handler of ad results; with no ad network, it is never called.</summary>
    public void SetCallback(Action<bool> onResult)
    {
    }

    /// <summary>Shows nothing: there is no ad to show.</summary>
    public void ShowAds()
    {
    }
}
