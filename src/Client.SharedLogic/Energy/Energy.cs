/*
 * Keeps a regenerating energy counter: Energy is the MessagePack-serialized state, and
 * EnergyModule adds one unit per TimeToGetEnergy milliseconds up to MaxEnergy. Regeneration is not
 * ticked; it is computed from StartEnergyRefreshTime whenever energy is read or spent, and that
 * timestamp moves forward by the whole periods credited. Commands buy and spend energy, and a
 * separate counter limits ad rewards to MAX_ENERGY_REWARD_COUNT per 24-hour window starting at the
 * first reward.
 */
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace ConcreteSharedLogic.Modules {
[MessagePackObject]
public class Energy {
    public Energy() { }
[Key(0)]
    public SafeInt CurrentEnergy;
[Key(1)]
    public int MaxEnergy;
/// <summary>
/// Milliseconds needed to regenerate one unit, the same unit as the SharedTime timestamps it is
/// compared with.
/// </summary>
[Key(2)]
    public long TimeToGetEnergy;
[Key(3)]
    public long StartEnergyRefreshTime;
[Key(4)]
    public long EnergyRewardTimerStart;
[Key(5)]
    public int EnergyRewardCount;
}




public class EnergyModule : ModuleBase<Energy> {

    public const int ENERGY_REWARD_TIMER_MILLISECONDS = 24 * 60 * 60 * 1000; //24 hours in miliseconds
    public const int MAX_ENERGY_REWARD_COUNT = 5;

    public EnergyModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

    void SetCurrentEnergy(int energy) {
        // Checks the value before the change against the literal 100, not MaxEnergy; leaving that
        // level restarts the regeneration clock now, so time spent full is not credited.
        if (State.CurrentEnergy.Value >= 100) {
            State.StartEnergyRefreshTime = SharedTime.GetTimestamp(true);
        }
        State.CurrentEnergy.Value = energy;
    }

    [SharedLogicCommand]
    internal void BuyEnergy(int energy) {
        var value = State.CurrentEnergy.Value + energy;
        // Clamps to 0..MaxEnergy; if the result is still below the maximum, the clock restarts now
        // and any partial period already elapsed is dropped.
        State.CurrentEnergy.Value = SomeUtils.Clamp(value, 0, State.MaxEnergy);
        if (State.CurrentEnergy.Value < State.MaxEnergy) {
            State.StartEnergyRefreshTime = SharedTime.GetTimestamp(true);
        }
    }

    [SharedLogicCommand]
    internal bool SpendEnergy(int energy) {
        if (energy == 0) return true;

        // Credits regenerated energy first, so a spend can use units earned since the last read.
        State.CurrentEnergy.Value = GetCurrentEnergy();

        // With too little energy, the refreshed value is kept and no statistic is recorded.
        if (State.CurrentEnergy.Value < energy) {
            return false;
        }

        SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.SpendEnergy, "energy", energy);
        SetCurrentEnergy(State.CurrentEnergy.Value - energy);

        return true;
    }

    public int GetCurrentEnergy() {
        return RefreshEnergy();
    }
    int RefreshEnergy() {
        var refreshStart = State.StartEnergyRefreshTime;
        var currentTimestamp = SharedTime.GetTimestamp(true);
        int energyToAdd = 0;
        
        // At or above the maximum, nothing accrues and the timestamp is left unchanged.
        if (State.CurrentEnergy.Value >= State.MaxEnergy) {
            return State.MaxEnergy;
        }

        // Counts whole elapsed periods, at most MaxEnergy. Example: a 300000 ms period with start
        // 0 and now 700000 gives 2 units and a new start of 600000, so the last 100000 ms carry
        // over.
        while (refreshStart + State.TimeToGetEnergy < currentTimestamp) {
            if (energyToAdd >= State.MaxEnergy) break;
            energyToAdd++;
            refreshStart += State.TimeToGetEnergy;
        }

        if (energyToAdd == 0)
            return State.CurrentEnergy.Value;
        var temp = State.CurrentEnergy.Value + energyToAdd;
        SetCurrentEnergy(State.MaxEnergy > temp ? temp : State.MaxEnergy);

        // Set after SetCurrentEnergy so it overrides any timestamp that call wrote.
        State.StartEnergyRefreshTime = refreshStart;
        return State.CurrentEnergy.Value;

    }

    //Time to refresh all energy
    public double GetTimeToRefreshAllEnergy() {
        //Сколько секунд будет идти рефреш энергии
        long timeToRefreshEnergy = State.TimeToGetEnergy * (State.MaxEnergy - GetCurrentEnergy()) / 1000;

        //Сколько прошло секунд с момента старта рефреша энергии
        long timePassedAfterRefreshStarted = (SharedTime.GetTimestamp(true) - State.StartEnergyRefreshTime) / 1000;

        // Seconds until full: remaining units times the period, minus seconds since the clock
        // started. Example: 98 of 100 with a 300000 ms period and 100 s elapsed gives 600 - 100 =
        // 500.
        return timeToRefreshEnergy - timePassedAfterRefreshStarted;
    }

    public int GetTimeTillNextEnergy()
    {
        if (State.MaxEnergy == GetCurrentEnergy()) return 0;
        
        //Сколько осталось секунд
        double timeTillRefreshAll = GetTimeToRefreshAllEnergy();

        //сколько нужно времени для получения одной единицы энергии
        long eachEnergyTime  = State.TimeToGetEnergy / 1000;

        if (timeTillRefreshAll == 0) return 0;
        // Strips whole periods from the total, leaving the seconds of the current one. Example:
        // 500 with a 300 s period leaves 200, while exactly 600 leaves 300.
        for (; eachEnergyTime < timeTillRefreshAll; timeTillRefreshAll -= eachEnergyTime)
        {
        }

        return (int)timeTillRefreshAll;
    }

    public int GetMaxEnergy() {
        return State.MaxEnergy;
    }

    /// <summary>
    /// Starts full at 100 with a five-minute period; the refresh and reward timestamps start at 0.
    /// </summary>
    protected override void MakeDefaultStateProtected()
    {
        State = new Energy()
        {
            CurrentEnergy             = new SafeInt(),
            MaxEnergy                 = 100,
            TimeToGetEnergy           = 5 * 60 * 1000, //5 minutes
            EnergyRewardCount         = 0
        };

        State.CurrentEnergy.Value = 100;
    }

    internal bool CanGetBuyEnergyReward()
    {
        // No reward is offered while MyAdsManager reports ads as unavailable.
        if (!MyAdsManager.Instance.IsAdsAvailable())
            return false;

        Debug.Log("CanGetBuyEnergyReward. EnergyRewardCount " + State.EnergyRewardCount + ". IsTimeToResetEnergyRewardCount " + IsTimeToResetEnergyRewardCount());

        // Has a side effect: once 24 hours have passed since the window's first reward, the count
        // is cleared and true is returned.
        if (IsTimeToResetEnergyRewardCount())
        {
            ResetEnergyRewardCount();
            return true;
        }

        return State.EnergyRewardCount < MAX_ENERGY_REWARD_COUNT;

    }

    bool IsTimeToResetEnergyRewardCount()
    {
        var timerStart = State.EnergyRewardTimerStart;
        var current = SharedTime.GetTimestamp(true);

        return timerStart + ENERGY_REWARD_TIMER_MILLISECONDS < current;
    }

    void ResetEnergyRewardCount()
    {
        State.EnergyRewardCount = 0;
    }

    /// <summary>
    /// The window starts at the first reward after a reset, and each call counts as one reward
    /// whatever the amount.
    /// </summary>
    internal void AddEnergyReward(int energy)
    {
        BuyEnergy(energy);

        if (State.EnergyRewardCount == 0)
        {
            State.EnergyRewardTimerStart = SharedTime.GetTimestamp(true);
        }

        State.EnergyRewardCount += 1;
    }
}
}
