/*
 * Drives a bonus-events manager by hand: public methods add or remove one player, try to take
 * hour, daily or random bonuses, and advance simulated time, and each time step logs the player's
 * bonus profile as JSON. Time moves only through UpdateMinutes, which steps the ServerManagerStub
 * clock one minute at a time and runs the manager's Update between steps. The Test context-menu
 * entry replays a fixed hour-bonus scenario as a coroutine.
 */
using System.Collections;
using UnityEngine;
using Game;

public class BonusesTester : MonoBehaviour
{
    public ServerManagerStub ServerManagerStub;
    public ServerTransmitterStub ServerTransmitterStub;
    public PlayerActionManagerStub PlayerActionManagerStub;

    private IServices _services;
    private IBonusEventsManager _bonusEventsManager;
    private IPlayer _player;
    private int _quarterBonusNum;
    private int _hourBonusNum;
    private int _dailyBonusNum;

    private void Start()
    {
    
    }

    public void UpdateMinutes(int min)
    {
        // Number of one-minute steps. For example, min = 3 and UpdateDelay = 60 give 180 / 60 = 3
        // steps, each adding one minute to the stub clock and calling Update 60 times. With
        // UpdateDelay = 30 the same call gives 6 steps and so six clock minutes. If UpdateDelay
        // converts to zero, the integer division throws.
        var times = min*60 / (int)_bonusEventsManager.UpdateDelay;
        for (int i = 0; i < times; i++)
        {
            this.ServerManagerStub.AddTimeInMinutes(1);
            for (int j = 0; j <_bonusEventsManager.UpdateDelay; j++)
                _bonusEventsManager.Update();
        }
        PrintProfile();
    }

    public void AddPlayer()
    {
        this._bonusEventsManager.AddPlayer(_player);
    }

    public void RemovePlayer()
    {
        this._bonusEventsManager.RemovePlayer(_player);
    }
    public void TryTakeQuarter()
    {
    }

    public void TryTakeHour()
    {
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);

    }

    public void TryTakeDaily()
    {
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Daily);

    }

    public void OnChangeQuarterBonusNum(int num)
    {
        this._quarterBonusNum = num;
    }
    public void OnChangeHourBonusNum(int num)
    {
        this._hourBonusNum = num;
    }
    public void OnChangeDailyBonusNum(int num)
    {
        this._dailyBonusNum = num;
    }

    public void TryTakeRandomBonus()
    {
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Random);
    }

    public void AddRandomBonus()
    { }
    
    public void ChnageQuarterReward()
    { }
    public void ChnageHourReward()
    { }
    public void ChnageDailyReward()
    { }

    private void PrintProfile()
    {
        // JsonUtility with prettyPrint true writes indented JSON of the profile's serializable
        // fields to the Unity console.
        Debug.Log(JsonUtility.ToJson(this._bonusEventsManager.GetPlayerBonusEventsProfile(_player), true));
    }

    /// <summary>
    /// ContextMenu adds this method to the component's menu in the editor inspector.
    /// </summary>
    [ContextMenu("Test reward description")]
    private void TestRewardDescription()
    {
        // Indexes the first pattern and its first weight, so this line throws if either collection
        // is empty.
        var info =  _bonusEventsManager.BonusEventsSettings.RandomBonusCollection.RandomBonusPatterns[0].RewardResourceWeights[0].Reward.GetReward();
    }

    [ContextMenu("Test")]
    private void Test()
    {
        StartCoroutine(TestHour1());
    }

    /// <summary>
    /// Adds the player and waits five real seconds. It then alternates advancing time by 3, 5, 5,
    /// 7, 10, 10 and 5 minutes (45 in all) with attempts to take the hour bonus, pausing half a
    /// second between steps. The attempts fall after 3, 8, 13, 20, 30 and 40 simulated minutes, and
    /// the profile is logged after every advance.
    /// </summary>
    IEnumerator TestHour1()
    {

        _bonusEventsManager.AddPlayer(_player);
        yield return new WaitForSeconds(5);
        this.UpdateMinutes(3);
        yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(5);
        yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(5); yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(7);
        yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(10);
        yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(10);
        yield return new WaitForSeconds(0.5f);
        this._bonusEventsManager.TryTakeBonus(_player, TimeBonusTypes.Hour);
        yield return new WaitForSeconds(0.5f);
        this.UpdateMinutes(5);
    }




}
