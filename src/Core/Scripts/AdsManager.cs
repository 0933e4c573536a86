/*
 * Routes rewarded and respawn ads through MyAdsManager and applies the reward once the ad reports
 * back. The show methods store the reward kind, a respawn flag and an optional follow-up action,
 * then start the ad. OnAdsResult, registered as the callback in OnAwake, reads that stored state
 * to decide what to grant. Because the state lives in fields, a later request overwrites an
 * earlier one before its result arrives.
 */
using System;
using Anal;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.Advertisements;
using Debug = UnityEngine.Debug;

public class AdsManager : SingletonMonoBehaviour<AdsManager>
{
    
    private const string GameId = "YOUR_UNITY_ADS_GAME_ID";
    
    private System.Action _actionAfterAd = null;

    public enum VideoReward
    {
        Coin,
        Energy,
        Shop,
        Resurect,
    };

    /// <summary>
    /// Persists between requests; a respawn ad leaves it unchanged, and the respawn flag takes
    /// precedence over it.
    /// </summary>
    public VideoReward rewardType;
    
    public bool isRespawn = false;

    [SerializeField]
    private int _energyRewardCount = 15;
    [SerializeField]
    private int _coinRewardCount = 5;


    protected override void OnAwake()
    {
        MyAdsManager.Instance.SetCallback(OnAdsResult);
    }



    public void ShowAdForRespawn(Action afterAction = null)
    {
        // The respawn flag takes priority in OnAdsResult, so any rewardType left from an earlier
        // request is ignored for this ad.
        isRespawn = true;
        this._actionAfterAd = afterAction;
        MyAdsManager.Instance.ShowAds();
    }

    public void ShowRewardedAd(VideoReward rewardType, string adType, Action afterAction = null, string shopId = null)
    {
        this.rewardType = rewardType;
        this._actionAfterAd = afterAction;
        // Cleared so that a respawn request made earlier does not capture this result.
        isRespawn = false;
        MyAdsManager.Instance.ShowAds();
    }

    public bool RewardedVideoReady()
    {
        return MyAdsManager.Instance.IsAdsAvailable();
    }

    void HandleShowResultCoin(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Coins are granted only on Finished; Skipped does nothing and Failed only logs an
                // error.
                UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint)_coinRewardCount);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                Debug.LogError("Show rewarded video failed");
                break;
            default:
                throw new ArgumentOutOfRangeException("result", result, null);
        }
    }

    void HandleShowResultEnergy(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().AddEnergyReward(_energyRewardCount);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                Debug.LogError("Show rewarded video failed");
                break;
            default:
                throw new ArgumentOutOfRangeException("result", result, null);
        }
    }

    void HandleShowResultShop(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // The shop reward consists entirely of the caller's action, which runs only when
                // the ad finished.
                _actionAfterAd.Invoke();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                Debug.LogError("Show rewarded video failed");
                break;
            default:
                throw new ArgumentOutOfRangeException("result", result, null);
        }
    }
    

    public void OnAdsResult(bool result)
    {
        // A respawn runs its action whether or not the ad completed, and a null action is allowed
        // here.
        if (isRespawn)
        {
            _actionAfterAd?.Invoke();
            return;
        }
        // True maps to Finished and false maps to Skipped, so the handlers are called with only
        // these two values.
        var showResult = result ? ShowResult.Finished : ShowResult.Skipped;
        switch (rewardType)
        {
            case VideoReward.Coin:
                HandleShowResultCoin(showResult);
                break;
            case VideoReward.Energy:
                HandleShowResultEnergy(showResult);
                break;
            case VideoReward.Shop:
                HandleShowResultShop(showResult);
                break;
            case VideoReward.Resurect:
                break;
            default:
                throw new ArgumentOutOfRangeException("rewardType", rewardType, null);
        }
    }
}
