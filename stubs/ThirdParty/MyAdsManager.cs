// Stands in for the game's bridge to the rewarded-ads network (MyAdsManager, over a native ads plugin): no ad network
// is there, so no ad is ever available, and a request to show one fails at once: the handler of ad results hears false.
using System;

public class MyAdsManager
{
    private Action<bool> _onResult;

    public static MyAdsManager Instance { get; } = new MyAdsManager();

    /// <summary>Always false: no ad is ever loaded.</summary>
    public bool IsAdsAvailable()
    {
        return false;
    }

    /// <summary>Takes the handler of ad results.</summary>
    public void SetCallback(Action<bool> onResult)
    {
        _onResult = onResult;
    }

    /// <summary>There is no ad to show: the handler hears a failed result.</summary>
    public void ShowAds()
    {
        _onResult?.Invoke(false);
    }
}
