/*
 * Analytics entry points: after Init, the user id, name and inventory are pushed in through
 * write-only properties. Dedicated methods report bosses, purchases, sales, reward videos, store
 * visits, challenges, tutorial steps, missions and slot machine spins, and the SetUser methods set
 * user properties. Error, Screen and Action take a name and an optional dictionary of values, for
 * anything without a dedicated method.
 */
using System.Collections.Generic;

namespace Game
{
    public interface IGameAnalytics
    {
        /// <summary>
        /// UserID, UserName and Inventory have setters only, so the interface gives no way to read
        /// them back; callers must keep their own copies.
        /// </summary>
        string UserID { set; }
        string UserName { set; }
        IInventory Inventory { set; }
        void Init(IServices services);
        void ReportShowBoss(string name);
        void ReportDieBoss(string name);
        void ReportBinocularsUse(int id, CurrencyDefinition[] price);
        void ReportChangeName(CurrencyDefinition[] price);
        void ReportBuyEquipment(string nameItem, EquipmentTypes bodyPart, CurrencyDefinition[] price, int id);
        void ReportBuyVehicle(string nameItem, CurrencyDefinition[] price, int id);
        void ReportBuySlotInventory(CurrencyDefinition[] price);
        void ReportBuyEmoji(string nameItem, int count, CurrencyDefinition[] price, int idSmile, int idStore);
        /// <summary>
        /// coins is a List of CurrencyDefinition while price is an array of the same type, so
        /// callers need both forms.
        /// </summary>
        void ReportBuyCoins(List<CurrencyDefinition> coins, CurrencyDefinition[] price);
        void ReportSellEmoji(string nameItem, int count, CurrencyDefinition[] price, int idSmile);
        void ReportCountLikes(int countLikes);
        void ReportShowRewardVideo(int id, RewardData reward);
        void ReportBindFacebook();
        void ReportOpenCoinsStoreButton(string nameStore);
        void ReportOpenCoinsStore(string nameStore);
        void ReportBuyShares(string name);
        void ReportEndChallenge(string name, int id, string type);
        void BossDefeatSoloReward(string bossName);
        void OnCompleteQuest(string questName);
        void TutorialComplete(int step);
        void TutorialCanceled();
        void ContentSendEmoji(EmojiItem _emojiData, int count);
        void ContentReceiveEmoji(int id);
        /// <summary>
        /// properties defaults to null, so a call with no extra data passes null, not an empty
        /// dictionary; the same holds for Screen and Action.
        /// </summary>
        void Error(int code, string name, Dictionary<string, object> properties = null);
        void Screen(string name, Dictionary<string, object> properties = null);
        void MissionCampaignComplete(MissionDescription dataMission, int level, bool isBuy, int index);
        void MissionQuestTaskComplete(MissionDescription dataMission, bool isBuy);
        void MissionQuestBossComplete(MissionDescription dataMission, bool isBuy);
        void MissionLevelUp(RewardData reward, int level);
        void MissionQuestGetting(int idQuest, int idNpc);
        void Action(string name, Dictionary<string, object> properties = null);
        /// <summary>
        /// Here the price is an array of Vector2Int, unlike the CurrencyDefinition arrays in the
        /// purchase reports, so callers cannot pass one form where the other is expected.
        /// </summary>
        void ReportSpinSlotMachine(string eventName, int id_chain, int id_card, UnityEngine.Vector2Int[] price);
        void SetUserCoinsProperty(CurrencyResource coin);
        void SetUserSkinProperty(IPlayerProfile profile);
        void SetUserAmountBuySkinProperty(int count);
        void SetUserAmountBuyTransportProperty(int count);
        void SetUserAmountInventorySlotsProperty(int count);
        void SetUserLocationLevelProperty(string name);
        void SetUserLevelProperty(int count);
        void SetUserMaxMissionIndexProperty(int count);
    }
}
